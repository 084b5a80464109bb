// Stand-in for OpenHardwareMonitor, which no registry here serves: a small replacement with only
// the members that Hidpanel calls. It reads this machine's Linux files, /proc, /sys/class/hwmon and
// /sys/firmware/dmi, under the folder that HIDPANEL_ROOT names (default /), and its values change
// only when Update runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace OpenHardwareMonitor.Hardware
{
    public enum HardwareType { Mainboard, CPU, RAM, GpuNvidia, GpuAti, HDD }

    public enum SensorType { Clock, Temperature, Load, Fan, Control, Power, Data, SmallData }

    public interface IVisitor
    {
        void VisitComputer(IComputer computer);
        void VisitHardware(IHardware hardware);
        void VisitSensor(ISensor sensor);
        void VisitParameter(IParameter parameter);
    }

    public interface IParameter { }

    public interface IComputer
    {
        void Traverse(IVisitor visitor);
    }

    public interface IHardware
    {
        HardwareType HardwareType { get; }
        ISensor[] Sensors { get; }
        IHardware[] SubHardware { get; }
        void Update();
        void Accept(IVisitor visitor);
    }

    public interface ISensor
    {
        SensorType SensorType { get; }
        string Name { get; }
        float? Value { get; }
    }

    public class Computer : IComputer
    {
        public IHardware[] Hardware { get; private set; } = new IHardware[0];

        /// <summary>
        /// The folder under which /proc and /sys are read.
        /// </summary>
        public static string Root => Environment.GetEnvironmentVariable("HIDPANEL_ROOT") ?? "/";

        public static string PathOf(string path) => Path.Combine(Root, path);

        /// <summary>
        /// OpenHardwareMonitor's Open only opens the kinds of hardware whose MainboardEnabled,
        /// CPUEnabled, RAMEnabled, GPUEnabled or HDDEnabled flag is set, and all of these flags are
        /// false by default. This Open has no such flags: it always adds the CPU, RAM and HDD, plus
        /// whatever chips it finds.
        /// </summary>
        public void Open()
        {
            string hwmon = PathOf("sys/class/hwmon");
            string[] chips = Directory.Exists(hwmon) ? Directory.GetDirectories(hwmon).OrderBy(d => d).ToArray() : new string[0];
            string ChipName(string chip) => File.Exists(Path.Combine(chip, "name")) ? File.ReadAllText(Path.Combine(chip, "name")).Trim() : "";
            List<IHardware> hardware = new List<IHardware>();

            List<IHardware> boardChips = new List<IHardware>();
            foreach (string chip in chips.Where(c => !new[] { "coretemp", "k10temp", "nvme", "drivetemp", "amdgpu" }.Contains(ChipName(c))))
            {
                Hardware sub = new Hardware(HardwareType.Mainboard);
                foreach (string file in Directory.GetFiles(chip, "temp*_input").OrderBy(f => f))
                {
                    sub.AddFile(Path.GetFileName(file).Replace("_input", ""), SensorType.Temperature, file, 0.001f);
                }
                foreach (string file in Directory.GetFiles(chip, "fan*_input").OrderBy(f => f))
                {
                    sub.AddFile(Path.GetFileName(file).Replace("_input", ""), SensorType.Fan, file, 1);
                }
                boardChips.Add(sub);
            }
            if (boardChips.Count > 0)
            {
                hardware.Add(new Hardware(HardwareType.Mainboard, boardChips.ToArray()));
            }

            Hardware cpu = new Hardware(HardwareType.CPU);
            long lastTotal = 0, lastIdle = 0;
            // Only the total load is given here, while OpenHardwareMonitor also gives a load for
            // each core.
            cpu.Add("CPU Total", SensorType.Load, () =>
            {
                long[] ticks = File.ReadLines(PathOf("proc/stat")).First().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Take(8).Select(long.Parse).ToArray();
                long total = ticks.Sum() - lastTotal, idle = ticks[3] + ticks[4] - lastIdle;
                lastTotal += total;
                lastIdle += idle;
                return total > 0 ? 100f * (total - idle) / total : 0;
            });
            string[] Clocks() => File.ReadLines(PathOf("proc/cpuinfo")).Where(l => l.StartsWith("cpu MHz")).Select(l => l.Split(':')[1].Trim()).ToArray();
            string[] clocks = Clocks();
            cpu.Refresh = () => clocks = Clocks();
            for (int i = 0; i < clocks.Length; i++)
            {
                int core = i;
                cpu.Add("CPU Core #" + (core + 1), SensorType.Clock, () => float.Parse(clocks[core], CultureInfo.InvariantCulture));
            }
            // The bus clock is the processor's external clock in MHz, a word at offset 0x12 of the first
            // SMBIOS structure of type 4, as dmidecode shows it. Each structure is followed by its strings
            // and an empty one.
            string dmi = PathOf("sys/firmware/dmi/tables/DMI");
            byte[] table = File.Exists(dmi) ? File.ReadAllBytes(dmi) : new byte[0];
            for (int at = 0; at + 1 < table.Length && table[at + 1] >= 4;)
            {
                if (table[at] == 4 && table[at + 1] >= 0x14)
                {
                    float bus = BitConverter.ToUInt16(table, at + 0x12);
                    cpu.Add("Bus Speed", SensorType.Clock, () => bus);
                    break;
                }
                for (at += table[at + 1]; at + 1 < table.Length && (table[at] != 0 || table[at + 1] != 0); at++) { }
                at += 2;
            }
            foreach (string chip in chips.Where(c => ChipName(c) == "coretemp" || ChipName(c) == "k10temp"))
            {
                cpu.AddFile("CPU Package", SensorType.Temperature, Path.Combine(chip, "temp1_input"), 0.001f);
            }
            hardware.Add(cpu);

            float memTotal = 0, memAvailable = 0;
            // OpenHardwareMonitor also gives an Available Memory sensor; this gives only the used
            // amount and the load.
            Hardware ram = new Hardware(HardwareType.RAM)
                .Add("Used Memory", SensorType.Data, () => (memTotal - memAvailable) / 1048576f)
                .Add("Memory", SensorType.Load, () => 100f * (memTotal - memAvailable) / memTotal);
            ram.Refresh = () =>
            {
                string[] lines = File.ReadAllLines(PathOf("proc/meminfo"));
                float MemInfo(string key) => float.Parse(lines.First(l => l.StartsWith(key + ":"))
                    .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1], CultureInfo.InvariantCulture);
                memTotal = MemInfo("MemTotal");
                memAvailable = MemInfo("MemAvailable");
            };
            hardware.Add(ram);

            foreach (string chip in chips.Where(c => ChipName(c) == "amdgpu"))
            {
                hardware.Add(new Hardware(HardwareType.GpuAti)
                    .AddFile("GPU Core", SensorType.Temperature, Path.Combine(chip, "temp1_input"), 0.001f)
                    .AddFile("GPU Core", SensorType.Load, Path.Combine(chip, "device/gpu_busy_percent"), 1)
                    .AddFile("GPU Memory Used", SensorType.SmallData, Path.Combine(chip, "device/mem_info_vram_used"), 1 / 1048576f)
                    .AddFile("GPU Fan", SensorType.Control, Path.Combine(chip, "pwm1"), 100 / 255f));
            }

            DriveInfo drive = new DriveInfo("/");
            Hardware hdd = new Hardware(HardwareType.HDD)
                .Add("Used Space", SensorType.Load, () => 100f * (drive.TotalSize - drive.TotalFreeSpace) / drive.TotalSize);
            foreach (string chip in chips.Where(c => ChipName(c) == "nvme" || ChipName(c) == "drivetemp"))
            {
                hdd.AddFile("Temperature", SensorType.Temperature, Path.Combine(chip, "temp1_input"), 0.001f);
            }
            hardware.Add(hdd);
            Hardware = hardware.ToArray();
        }

        public void Accept(IVisitor visitor) => visitor.VisitComputer(this);

        public void Traverse(IVisitor visitor)
        {
            foreach (IHardware hardware in Hardware)
            {
                hardware.Accept(visitor);
            }
        }
    }

    internal class Hardware : IHardware
    {
        private readonly List<Sensor> _sensors = new List<Sensor>();

        public Hardware(HardwareType type, params IHardware[] subHardware)
        {
            HardwareType = type;
            SubHardware = subHardware;
        }

        public HardwareType HardwareType { get; }

        public ISensor[] Sensors => _sensors.ToArray();

        public IHardware[] SubHardware { get; }

        /// <summary>
        /// Reads what several sensors share, once each Update, before the sensors are read.
        /// </summary>
        public Action Refresh { get; set; } = () => { };

        public void Update()
        {
            Refresh();
            foreach (Sensor sensor in _sensors)
            {
                sensor.Value = sensor.Read();
            }
        }

        public void Accept(IVisitor visitor) => visitor.VisitHardware(this);

        public Hardware Add(string name, SensorType type, Func<float?> read)
        {
            _sensors.Add(new Sensor { Name = name, SensorType = type, Read = read });
            return this;
        }

        /// <summary>
        /// A sensor whose reading is the number in one file times scale; left out when the file is missing,
        /// and with no reading while the file holds no number.
        /// </summary>
        public Hardware AddFile(string name, SensorType type, string file, float scale)
        {
            return File.Exists(file) ? Add(name, type, () => float.TryParse(File.ReadAllText(file).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value * scale : (float?)null) : this;
        }
    }

    internal class Sensor : ISensor
    {
        public SensorType SensorType { get; set; }
        public string Name { get; set; }
        public float? Value { get; set; }
        public Func<float?> Read { get; set; }
    }
}
