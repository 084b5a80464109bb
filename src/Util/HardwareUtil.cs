/*
 * Collects the current default playback volume and selected OpenHardwareMonitor sensor readings
 * into one string dictionary. GetHardwareInfo first seeds every key with "0", so a caller can read
 * any key even when no matching sensor exists. It then makes a single pass over the computer's
 * hardware, and each hardware type fills its own keys. CPU clock sensors are summed during that
 * pass and averaged only at the end. Readings are rounded whole numbers, except cpu_clock, which
 * has one optional decimal.
 */
using Hidpanel;
using NAudio.CoreAudioApi;
using OpenHardwareMonitor.Hardware;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Hidpanel.Util
{
    /// <summary>
    /// 硬件工具类
    /// </summary>
    public class HardwareUtil
    {
        /// <summary>
        /// Reads the master volume scalar of the default multimedia render device and scales it to
        /// a percentage, returning 0 when no device is found.
        /// </summary>
        private static int GetVolume()
        {
            int volume = 0;
            MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
            MMDevice device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
            if (device != null)
            {
               // The scalar runs from 0 to 1, so a value of 0.37 becomes 37; Convert.ToInt16
               // rounds rather than truncates.
               volume = Convert.ToInt16((device.AudioEndpointVolume.MasterVolumeLevelScalar) * 100);
            }
            return volume;
        }

        /// <summary>
        /// 读取硬件信息
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetHardwareInfo(Computer computer)
        {
            // Each key is added exactly once here; the loop below only overwrites values and never
            // adds keys, so every call returns the same key set.
            Dictionary<string, string> result = new Dictionary<string, string>();
            //CPU信息
            result.Add("cpu_temperature", "0");
            result.Add("cpu_clock", "0");
            result.Add("cpu_load", "0");
            result.Add("cpu_fan", "0");
            result.Add("cpu_power", "0");
            //GPU信息
            result.Add("gpu_temperature", "0");
            result.Add("gpu_memory", "0");
            result.Add("gpu_load", "0");
            result.Add("gpu_fan", "0");

            //内存信息
            result.Add("ram_used", "0");
            result.Add("ram_load", "0");

            //硬盘信息
            result.Add("hdd_temperature", "0");
            result.Add("hdd_used", "0");

            //声音
            result.Add("volume", GetVolume().ToString());

            // These two accumulators carry clock readings across all CPU entries until the average
            // is taken after the loop.
            float total_clock = 0.0f;
            int num_clock = 0;
            // Sensor values are read as they stand and nothing here refreshes the hardware, so how
            // current they are depends on the caller.
            for (int i = 0; i < computer.Hardware.Length; i++)
            {
                // Mainboard sensors live on its sub-hardware, such as a monitoring chip, not on
                // the mainboard entry itself, so one more loop level is needed.
                if (computer.Hardware[i].HardwareType == HardwareType.Mainboard)
                {
                    for (int j = 0; j < computer.Hardware[i].SubHardware.Length; j++)
                    {
                        for (int k = 0; k < computer.Hardware[i].SubHardware[j].Sensors.Length; k++)
                        {
                            if (computer.Hardware[i].SubHardware[j].Sensors[k].SensorType == SensorType.Fan)
                            {
                                ISensor Sensor = computer.Hardware[i].SubHardware[j].Sensors[k];
                                // Each fan sensor overwrites cpu_fan, so the last fan seen wins,
                                // whether it is on the mainboard or on the CPU further on.
                                result["cpu_fan"] = Math.Round(Sensor.Value.GetValueOrDefault()).ToString();
                            }
                            if (computer.Hardware[i].SubHardware[j].Sensors[k].SensorType == SensorType.Temperature)
                            {
                                ISensor Sensor = computer.Hardware[i].SubHardware[j].Sensors[k];
                                // The first temperature that rounds to a non-zero value sticks.
                                // Whichever of the mainboard or the CPU comes first in the
                                // hardware array therefore decides cpu_temperature, and a reading
                                // of 0.4 rounds to "0" and leaves the slot open.
                                if (result["cpu_temperature"].Equals("0"))
                                {
                                    // A sensor with no reading reads as 0; this applies to every
                                    // reading below.
                                    result["cpu_temperature"] = Math.Round(Sensor.Value.GetValueOrDefault()).ToString();
                                }
                            }
                        }
                    }
                }
                if (computer.Hardware[i].HardwareType == HardwareType.CPU)
                {
                    for (int j = 0; j < computer.Hardware[i].Sensors.Length; j++)
                    {
                        if (computer.Hardware[i].Sensors[j].SensorType == SensorType.Temperature)
                        {
                            ISensor Sensor = computer.Hardware[i].Sensors[j];
                            // Only the package sensor is used for the CPU, and only while no
                            // temperature has been set yet.
                            if (Sensor.Name == "CPU Package")
                            {
                                if (result["cpu_temperature"].Equals("0"))
                                {
                                    result["cpu_temperature"] = Math.Round(Sensor.Value.GetValueOrDefault()).ToString();
                                }
                            }
                        }
                        else if (computer.Hardware[i].Sensors[j].SensorType == SensorType.Clock)
                        {
                            ISensor Sensor = computer.Hardware[i].Sensors[j];
                            // Core clock sensors with a reading are summed in MHz across every CPU
                            // and averaged after the loop; the bus clock is left out.
                            if (Sensor.Name != "Bus Speed" && Sensor.Value.HasValue)
                            {
                                total_clock += (float)Sensor.Value;
                                num_clock += 1;
                            }
                        }
                        else if (computer.Hardware[i].Sensors[j].SensorType == SensorType.Load)
                        {
                            ISensor Sensor = computer.Hardware[i].Sensors[j];
                            // Only the total load is taken; per-core load sensors are skipped.
                            if (Sensor.Name == "CPU Total")
                            {
                                result["cpu_load"] = Math.Round(Sensor.Value.GetValueOrDefault()).ToString();
                            }
                        }
                        else if (computer.Hardware[i].Sensors[j].SensorType == SensorType.Fan)
                        {
                            ISensor Sensor = computer.Hardware[i].Sensors[j];
                            // A CPU fan sensor overwrites any mainboard fan value that came
                            // earlier in the array.
                            result["cpu_fan"] = Math.Round(Sensor.Value.GetValueOrDefault()).ToString();
                        }
                        else if (computer.Hardware[i].Sensors[j].SensorType == SensorType.Power)
                        {
                            ISensor Sensor = computer.Hardware[i].Sensors[j];
                            // Power is taken from the package sensor alone; with several CPUs the
                            // last one seen wins.
                            if (Sensor.Name == "CPU Package")
                            {
                                result["cpu_power"] = Math.Round(Sensor.Value.GetValueOrDefault()).ToString();
                            }
                        }
                    }
                }
                // NVIDIA and AMD GPUs share one branch, and with several GPUs each gpu_ key holds
                // the value of the last one in the array.
                if (computer.Hardware[i].HardwareType == HardwareType.GpuNvidia || computer.Hardware[i].HardwareType == HardwareType.GpuAti)
                {
                    for (int j = 0; j < computer.Hardware[i].Sensors.Length; j++)
                    {
                        if (computer.Hardware[i].Sensors[j].SensorType == SensorType.Temperature)
                        {
                            ISensor Sensor = computer.Hardware[i].Sensors[j];
                            if (Sensor.Name == "GPU Core")
                            {
                                result["gpu_temperature"] = Math.Round(Sensor.Value.GetValueOrDefault()).ToString();
                            }
                        }
                        else if (computer.Hardware[i].Sensors[j].SensorType == SensorType.SmallData)
                        {
                            ISensor Sensor = computer.Hardware[i].Sensors[j];
                            if (Sensor.Name == "GPU Memory Used")
                            {
                                result["gpu_memory"] = Math.Round(Sensor.Value.GetValueOrDefault()).ToString();
                            }
                        }
                        else if (computer.Hardware[i].Sensors[j].SensorType == SensorType.Load)
                        {
                            ISensor Sensor = computer.Hardware[i].Sensors[j];
                            if (Sensor.Name == "GPU Core")
                            {
                                result["gpu_load"] = Math.Round(Sensor.Value.GetValueOrDefault()).ToString();
                            }
                        }
                        else if (computer.Hardware[i].Sensors[j].SensorType == SensorType.Control)
                        {
                            ISensor Sensor = computer.Hardware[i].Sensors[j];
                            if (Sensor.Name == "GPU Fan")
                            {
                                // The fan value comes from the Control sensor named "GPU Fan", not
                                // from a Fan-type sensor.
                                result["gpu_fan"] = Math.Round(Sensor.Value.GetValueOrDefault()).ToString();
                            }
                        }
                    }
                }
                if (computer.Hardware[i].HardwareType == HardwareType.RAM)
                {
                    for (int j = 0; j < computer.Hardware[i].Sensors.Length; j++)
                    {
                        if (computer.Hardware[i].Sensors[j].SensorType == SensorType.Data)
                        {
                            ISensor Sensor = computer.Hardware[i].Sensors[j];
                            if (Sensor.Name == "Used Memory")
                            {
                                // The reading is multiplied by 1024 before rounding, so 7.5
                                // becomes "7680".
                                result["ram_used"] = Math.Round(Sensor.Value.GetValueOrDefault() * 1024).ToString();
                            }
                        }
                        else if (computer.Hardware[i].Sensors[j].SensorType == SensorType.Load)
                        {
                            ISensor Sensor = computer.Hardware[i].Sensors[j];
                            if (Sensor.Name == "Memory")
                            {
                                result["ram_load"] = Math.Round(Sensor.Value.GetValueOrDefault()).ToString();
                            }
                        }

                    }
                }
                // With several drives, hdd_used and hdd_temperature both end up holding the values
                // of the last drive in the array.
                if (computer.Hardware[i].HardwareType == HardwareType.HDD)
                {
                    for (int j = 0; j < computer.Hardware[i].Sensors.Length; j++)
                    {
                        if (computer.Hardware[i].Sensors[j].SensorType == SensorType.Load)
                        {
                            ISensor Sensor = computer.Hardware[i].Sensors[j];
                            if (Sensor.Name == "Used Space")
                            {
                                result["hdd_used"] = Math.Round(Sensor.Value.GetValueOrDefault()).ToString();
                            }
                        }
                        else if (computer.Hardware[i].Sensors[j].SensorType == SensorType.Temperature)
                        {
                            ISensor Sensor = computer.Hardware[i].Sensors[j];
                            // Every temperature sensor on a drive overwrites the previous one, so
                            // the last sensor wins.
                            result["hdd_temperature"] = Math.Round(Sensor.Value.GetValueOrDefault()).ToString();
                        }
                    }
                }
            }
            // The guard keeps cpu_clock at "0" when no clock sensor had a value, so there is no
            // division by zero. For example, 3600 and 4200 MHz sum to 7800 over 2 sensors, which
            // gives 3.9 and formats as "3.9", while 4000 formats as "4".
            if (num_clock > 0)
            {  // 计算总核心的频率 求平均 然后单位由 MHz 转为GHz
                result["cpu_clock"] = (total_clock / num_clock /1000.0f).ToString("0.#");
            }
            return result;
        }

    }
}
