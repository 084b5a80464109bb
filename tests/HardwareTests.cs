/*
 * Checks the sensor layer against fake /proc and /sys trees. HardwareInfoPar must list fixed child
 * names for each group. HardwareUtil.GetHardwareInfo must turn a Computer's readings into a fixed
 * set of string values. Each hardware test builds a Tree, opens a Computer over it and goes
 * through Read, which visits the computer before taking the map. Values come out as whole or
 * one-decimal strings, with 0 for any key that no sensor supplies.
 */
using Hidpanel.Hardware;
using Hidpanel.Util;
using NAudio.CoreAudioApi;
using OpenHardwareMonitor.Hardware;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Hidpanel.Tests
{
    public class HardwareTests
    {
        [Fact]
        public void EachGroupNameGivesItsChildren()
        {
            // Each value is the comma-joined child names in order. "custom" maps to an empty
            // string, so it must give an empty list rather than null, or the Select below would
            // throw.
            Dictionary<string, string> groups = new Dictionary<string, string>
            {
                ["CPU"] = "CPU temperature,CPU usage,CPU HZ,CPU fan,CPU power",
                ["GPU"] = "GPU temperature,GPU occupy,GPU usage,GPU fan",
                ["RAM"] = "Used memory,Memory usage",
                ["HDD"] = "HDD temperature,HDD usage",
                ["Utils"] = "Upload speed,Download speed,Time,Date,Volume",
                ["StatusBar"] = "CPU usage,GPU usage,Memory usage,HDD usage,Volume",
                ["custom"] = "",
            };
            foreach (KeyValuePair<string, string> group in groups)
            {
                List<HardwareInfo> children = new HardwareInfoPar(group.Key).Children;
                Assert.Equal(group.Value, string.Join(",", children.Select(child => child.Name)));
                Assert.All(children, child => Assert.Equal(group.Key, child.Type));
                // Only the StatusBar group marks its children with ShowType 1; every other group
                // uses 0.
                Assert.All(children, child => Assert.Equal(group.Key == "StatusBar" ? 1 : 0, child.ShowType));
            }
            // Group names match case-sensitively: "cpu" is unknown and gives null Children instead
            // of an empty list.
            Assert.Null(new HardwareInfoPar("cpu").Children);
        }

        /// <summary>
        /// Each call runs a HardwareVistitor over the computer before building the key map, so a
        /// second Read sees files rewritten since the first.
        /// </summary>
        private static Dictionary<string, string> Read(Computer computer)
        {
            computer.Accept(new HardwareVistitor());
            return HardwareUtil.GetHardwareInfo(computer);
        }

        [Fact]
        public void EveryKeyIsThereWithZeroWhereNoSensorGivesIt()
        {
            // The tree holds only the three /proc files, so no hwmon, DMI or GPU sensor exists,
            // yet their keys must still appear.
            using (new Tree()
                .Write("proc/stat", "cpu  100 0 100 800 0 0 0 0 0 0\n")
                .Write("proc/cpuinfo", "processor\t: 0\n")
                .Write("proc/meminfo", "MemTotal:       1048576 kB\nMemAvailable:    524288 kB\n"))
            {
                // Sets the real default playback volume to 0.456, which must come back as 46 after
                // 45.6 is rounded.
                new MMDeviceEnumerator().GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia).AudioEndpointVolume.MasterVolumeLevelScalar = 0.456f;
                Computer computer = new Computer();
                computer.Open();
                Dictionary<string, string> info = Read(computer);

                // The key order is fixed. cpu_load, ram_used and ram_load are absent from the zero
                // list below because /proc/stat and /proc/meminfo feed them.
                Assert.Equal(new[] { "cpu_temperature", "cpu_clock", "cpu_load", "cpu_fan", "cpu_power", "gpu_temperature", "gpu_memory", "gpu_load", "gpu_fan",
                    "ram_used", "ram_load", "hdd_temperature", "hdd_used", "volume" }, info.Keys);
                Assert.Equal("46", info["volume"]);
                // No tree file gives hdd_used, yet it must be positive, so it is not among the
                // zeroes.
                Assert.True(int.Parse(info["hdd_used"]) > 0);
                Assert.All(new[] { "cpu_temperature", "cpu_clock", "cpu_fan", "cpu_power", "gpu_temperature", "gpu_memory", "gpu_load", "gpu_fan", "hdd_temperature" },
                    key => Assert.Equal("0", info[key]));
            }
        }

        [Fact]
        public void SensorReadingsLandInTheirKeys()
        {
            // hwmon0 stands for the mainboard chip, hwmon1 for the CPU package, hwmon2 for the GPU
            // and hwmon3 for the disk. fan1_input is empty to stand for an unreadable fan.
            using (Tree tree = new Tree()
                .Write("proc/stat", "cpu  100 0 100 800 0 0 0 0 0 0\n")
                .Write("proc/cpuinfo", "cpu MHz\t\t: 3600.000\ncpu MHz\t\t: 3900.000\n")
                .Write("proc/meminfo", "MemTotal:       16777216 kB\nMemAvailable:    8912896 kB\n")
                .Write("sys/class/hwmon/hwmon0/name", "nct6775\n")
                .Write("sys/class/hwmon/hwmon0/temp1_input", "200\n")
                .Write("sys/class/hwmon/hwmon0/temp2_input", "41000\n")
                .Write("sys/class/hwmon/hwmon0/temp3_input", "55000\n")
                .Write("sys/class/hwmon/hwmon0/fan1_input", "")
                .Write("sys/class/hwmon/hwmon0/fan2_input", "1234\n")
                .Write("sys/class/hwmon/hwmon1/name", "k10temp\n")
                .Write("sys/class/hwmon/hwmon1/temp1_input", "70000\n")
                .Write("sys/class/hwmon/hwmon2/name", "amdgpu\n")
                .Write("sys/class/hwmon/hwmon2/temp1_input", "62000\n")
                .Write("sys/class/hwmon/hwmon2/pwm1", "128\n")
                .Write("sys/class/hwmon/hwmon2/device/gpu_busy_percent", "37\n")
                .Write("sys/class/hwmon/hwmon2/device/mem_info_vram_used", "2147483648\n")
                .Write("sys/class/hwmon/hwmon3/name", "nvme\n")
                .Write("sys/class/hwmon/hwmon3/temp1_input", "38850\n")
                // A processor structure of 0x1A bytes whose external clock at 0x12 is 100 MHz.
                .Write("sys/firmware/dmi/tables/DMI", "\u0004\u001a" + new string('\0', 16) + "d" + new string('\0', 9)))
            {
                Computer computer = new Computer();
                computer.Open();
                // CPU load needs two samples: this first Read records the /proc/stat counters, and
                // the rewrite below supplies the second.
                Read(computer);
                tree.Write("proc/stat", "cpu  160 0 100 830 10 0 0 0 0 0\n");
                // The two cpu MHz lines average to 3750 MHz, which shows as 3.8 GHz at one
                // decimal. Mainboard temp1 is passed over because 200 millidegrees rounds to 0.
                Dictionary<string, string> info = Read(computer);

                // The mainboard's first temperature that does not round to 0 is kept over later
                // ones and over the CPU package.
                Assert.Equal("41", info["cpu_temperature"]);
                // The bus clock is not a core clock and is left out of the average.
                Assert.Equal("3.8", info["cpu_clock"]);
                // Between the samples, total jiffies grow from 1000 to 1100 and idle plus iowait
                // grow from 800 to 840, so 60 of the 100 new jiffies are busy.
                Assert.Equal("60", info["cpu_load"]);
                // A fan with no reading does not stop the rest.
                Assert.Equal("1234", info["cpu_fan"]);
                // 16777216 kB is 16384 MB and 8912896 kB is 8704 MB, so 7680 MB are in use.
                Assert.Equal("7680", info["ram_used"]);
                // 7680 of 16384 is 46.875 percent, which rounds to 47.
                Assert.Equal("47", info["ram_load"]);
                // 62000 millidegrees from the amdgpu node gives 62.
                Assert.Equal("62", info["gpu_temperature"]);
                Assert.Equal("37", info["gpu_load"]);
                // 2147483648 bytes of used VRAM is 2048 MB.
                Assert.Equal("2048", info["gpu_memory"]);
                // A pwm1 of 128 on the 0 to 255 scale is about 50.2 percent, reported as 50.
                Assert.Equal("50", info["gpu_fan"]);
                // 38850 millidegrees from the nvme node rounds up to 39.
                Assert.Equal("39", info["hdd_temperature"]);
            }
        }
    }
}
