/*
 * Describes the items a panel layout can show. HardwareInfo holds one item: its category and name,
 * its current, default and last value as text, the sensor type it reads, and how to draw it, from
 * position and size to font, colors, visibility, show type and bar and ring dimensions.
 * HardwareInfoPar groups items under a category name. Its constructor fills Children with a fixed
 * set of items for each known category, and each item starts with Value equal to DefaultValue.
 */
using Newtonsoft.Json;
using OpenHardwareMonitor.Hardware;
using System;
using System.Collections.Generic;
using System.Drawing;
namespace Hidpanel.Hardware
{
    /// <summary>
    /// Plain data with no checks on what is stored. Values are strings, so numbers, clock values
    /// and dates share one type.
    /// </summary>
    public class HardwareInfo
    {
        /// <summary>
        /// Starts at "-1". None of the values seeded by HardwareInfoPar equals this, so a fresh
        /// item never matches its own LastValue.
        /// </summary>
        private string _lastValue = "-1";
        private string _type;
        public string Type
        {
            get => _type;
            set => _type = value;
        }
        private string _name;

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        private string _value;

        public string Value
        {
            get => _value;
            set => _value = value;
        }
        private string _defaultValue;

        public string DefaultValue
        {
            get => _defaultValue;
            set => _defaultValue = value;
        }


        private int _x = 0;

        public int X
        {
            get => _x;
            set => _x = value;
        }

        int _y = 0;

        public int Y
        {
            get => _y;
            set => _y = value;
        }
        /// <summary>
        /// The default font family name, used together with FontSize 12 and FontSpace 0.
        /// </summary>
        string _font = "宋体";

        public string Font
        {
            get => _font;
            set => _font = value;
        }
        int _fontSize = 12;

        public int FontSize
        {
            get => _fontSize;
            set => _fontSize = value;
        }
        int _fontSpace = 0;

        public int FontSpace
        {
            get => _fontSpace;
            set => _fontSpace = value;
        }
        int _blod = 0;

        public int Blod
        {
            get => _blod;
            set => _blod = value;
        }
        Color _fontColor = Color.Black;

        public Color FontColor
        {
            get => _fontColor;
            set => _fontColor = value;
        }

        /// <summary>
        /// Holds the enum's zero value until it is set. HardwareInfoPar does not set it.
        /// </summary>
        private OpenHardwareMonitor.Hardware.SensorType sensorType;
        /// <summary>
        /// Defaults to 0. Only the StatusBar children are created with 1.
        /// </summary>
        int _showType = 0;

        public int ShowType
        {
            get => _showType;
            set => _showType = value;
        }
        /// <summary>
        /// New items start hidden until Visible is set.
        /// </summary>
        bool _visible = false;

        public bool Visible
        {
            get => _visible;
            set => _visible = value;
        }
        /// <summary>
        /// By default a red foreground is drawn on a black background.
        /// </summary>
        Color _foreground = Color.Red;

        public Color Foreground
        {
            get => _foreground;
            set => _foreground = value;
        }


        Color _background = Color.Black;

        public Color Background
        {
            get => _background;
            set => _background = value;
        }
        int _itemWidth = 15;
        /// <summary>
        /// 进度条的宽度
        /// </summary>
        public int ItemWidth
        {
            get => _itemWidth;
            set => _itemWidth = value;
        }
        int _itemLength = 150;
        /// <summary>
        /// 总长度
        /// </summary>
        public int ItemLength
        {
            get => _itemLength;
            set => _itemLength = value;
        }

        int _itemRadius = 60;
        /// <summary>
        /// 环形半径
        /// </summary>

        public int ItemRadius
        {
            get => _itemRadius;
            set => _itemRadius = value;
        }
        /// <summary>
        /// Width and Height start at 0, and HardwareInfoPar leaves them unset.
        /// </summary>
        int _width = 0;

        public int Width
        {
            get => _width;
            set => _width = value;
        }
        int _height = 0;

        public int Height
        {
            get => _height;
            set => _height = value;
        }

        public OpenHardwareMonitor.Hardware.SensorType SensorType
        {
            get => sensorType;
            set => sensorType = value;
        }
        /// <summary>
        /// Starts true, so a new item counts as changed.
        /// </summary>
        bool _change = true;
        public bool Change
        {
            get => _change;
            set => _change = value;
        }

        public string LastValue
        {
            get => _lastValue;
            set => _lastValue = value;
        }
    }
    /// <summary>
    /// A category node whose Children list is chosen by its name.
    /// </summary>
    public class HardwareInfoPar
    {
        private string _name;

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public List<HardwareInfo> Children { get; set; }

        /// <summary>
        /// The name is compared case-sensitively, and a null name throws from Equals. A name
        /// matching no branch leaves Children null, while "custom" gets an empty list.
        /// </summary>
        public HardwareInfoPar(string name)
        {
            _name = name;
            if (name.Equals("CPU"))
            {
                Children = new List<HardwareInfo>
              {
                  new HardwareInfo{Type = name , Name="CPU temperature" ,Value="50", DefaultValue="50"},
                  new HardwareInfo{Type = name , Name="CPU usage" ,Value="50", DefaultValue="50"},
                  new HardwareInfo{Type = name , Name="CPU HZ" ,Value="5.4", DefaultValue="5.4"},
                  new HardwareInfo{Type = name , Name="CPU fan" ,Value="99999", DefaultValue="99999"},
                  new HardwareInfo{Type = name , Name="CPU power" ,Value="1000", DefaultValue="1000"}
              };
            }
            else if (name.Equals("GPU"))
            {
                Children = new List<HardwareInfo>
              {
                  new HardwareInfo{Type = name , Name="GPU temperature" ,Value="50", DefaultValue="50"},
                  new HardwareInfo{Type = name , Name="GPU occupy" ,Value="99999", DefaultValue="99999"},
                  new HardwareInfo{Type = name , Name="GPU usage" ,Value="50", DefaultValue="50"},
                  new HardwareInfo{Type = name , Name="GPU fan" ,Value="99999", DefaultValue="99999"},
              };
            }
            else if (name.Equals("RAM"))
            {
                Children = new List<HardwareInfo>
              {
                  new HardwareInfo{Type = name , Name="Used memory" ,Value="99999", DefaultValue="99999"},
                  new HardwareInfo{Type = name , Name="Memory usage" ,Value="50", DefaultValue="50"},
              };
            }
            else if (name.Equals("HDD"))
            {
                Children = new List<HardwareInfo>
              {
                  new HardwareInfo{Type = name , Name="HDD temperature" ,Value="50", DefaultValue="50"},
                  new HardwareInfo{Type = name , Name="HDD usage" ,Value="50", DefaultValue="50"},
              };
            }
            else if (name.Equals("Utils"))
            {
                // Mixes speeds, a clock value, a date and a volume, all held as plain text.
                Children = new List<HardwareInfo>
              {
                  new HardwareInfo{Type = name , Name="Upload speed" ,Value="99.99", DefaultValue="99.99"},
                  new HardwareInfo{Type = name , Name="Download speed" ,Value="99.99", DefaultValue="99.99"},
                  new HardwareInfo{Type = name , Name="Time" ,Value="23:59", DefaultValue="23:59"},
                  new HardwareInfo{Type = name , Name="Date" ,Value="2022-01-01", DefaultValue="2022-01-01"},
                  new HardwareInfo{Type = name , Name="Volume" ,Value="99", DefaultValue="99"},
              };
            }
            else if (name.Equals("StatusBar"))
            {
                // Reuses names from other categories, but these are separate objects whose Type is
                // "StatusBar".
                Children = new List<HardwareInfo>
              {
                  new HardwareInfo{Type = name , Name="CPU usage" ,Value="50", DefaultValue="50", ShowType=1},
                  new HardwareInfo{Type = name , Name="GPU usage" ,Value="50", DefaultValue="50", ShowType=1},
                  new HardwareInfo{Type = name , Name="Memory usage" ,Value="50", DefaultValue="50", ShowType=1},
                  new HardwareInfo{Type = name , Name="HDD usage" ,Value="50", DefaultValue="50", ShowType=1},
                  new HardwareInfo{Type = name , Name="Volume" ,Value="50", DefaultValue="50", ShowType=1},
              };
            }
            else if (name.Equals("custom"))
            {
                Children = new List<HardwareInfo>();
            }
        }

    }
}
