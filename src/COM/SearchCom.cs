using Hidpanel.debug;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Hidpanel.COM
{
    /// <summary>
    /// Finds the panel's COM port by matching the USB identifiers in the WMI serial port list.
    /// </summary>
    public  class SearchCom
    {
        enum HardwareEnum
        {
            // 硬件
            Win32_Processor, // CPU 处理器
            Win32_PhysicalMemory, // 物理内存条
            Win32_Keyboard, // 键盘
            Win32_PointingDevice, // 点输入设备，包括鼠标。
            Win32_FloppyDrive, // 软盘驱动器
            Win32_DiskDrive, // 硬盘
            Win32_CDROMDrive, // 光盘驱动器
            Win32_BaseBoard, // 主板
            Win32_BIOS, // BIOS 芯片
            Win32_ParallelPort, // 并口
            Win32_SerialPort, // 串口
            Win32_SerialPortConfiguration, // 串口配置
            Win32_SoundDevice, // 多媒体设置，一般指声卡。
            Win32_SystemSlot, // 主板插槽 (ISA & PCI & AGP)
            Win32_USBController, // USB 控制器
            Win32_NetworkAdapter, // 网络适配器
            Win32_NetworkAdapterConfiguration, // 网络适配器设置
            Win32_Printer, // 打印机
            Win32_PrinterConfiguration, // 打印机设置
            Win32_PrintJob, // 打印机任务
            Win32_TCPIPPrinterPort, // 打印机端口
            Win32_POTSModem, // MODEM
            Win32_POTSModemToSerialPort, // MODEM 端口
            Win32_DesktopMonitor, // 显示器
            Win32_DisplayConfiguration, // 显卡
            Win32_DisplayControllerConfiguration, // 显卡设置
            Win32_VideoController, // 显卡详细信息
            Win32_VideoSettings, // 显卡支持的显示模式

            // 操作系统
            Win32_TimeZone, // 时区
            Win32_SystemDriver, // 驱动程序
            Win32_DiskPartition, //逻辑分区
            Win32_LogicalDisk, //硬盘分区
            Win32_LogicalDiskToPartition,
            Win32_LogicalMemoryConfiguration, //虚拟内存配置信息
            Win32_PageFile, // 虚拟内存文件
            Win32_PageFileSetting, // 虚拟内存设置
            Win32_BootConfiguration, // 系统启动配置
            Win32_ComputerSystem, // 计算机信息简要
            Win32_OperatingSystem, // 操作系统信息
            Win32_StartupCommand, // 系统自动启动程序
            Win32_Service, // 系统安装的服务
            Win32_Group, // 系统管理组
            Win32_GroupUser, // 系统组帐号
            Win32_UserAccount, // 用户帐号
            Win32_Process, // 系统进程
            Win32_Thread, // 系统线程
            Win32_Share, // 共享
            Win32_NetworkClient, // 已安装的网络客户端
            Win32_NetworkProtocol,//已安装的网络协议
            Win32_PnPEntity //已遍历到的PNP设备
        }

        
        List<string> Comget = new List<string>();
        /// <summary>
        /// 获取COM号
        /// </summary>
        /// <param name="VID">VID:USB制造商唯一编码：VID_1A86&PID_7584在硬件中查看</param>
        /// <param name="Pid">PID:USB产品唯一编码；例如VID_1A86&PID_7584，输入7584即可</param>
        /// <returns></returns>
        public static string GetMeanCOM(string VID,string Pid)
        {
            try
            {


                using (ManagementObjectSearcher MOS = new ManagementObjectSearcher("select * from " + HardwareEnum.Win32_SerialPort))//串口属性的WMI类名称
                {
                    ManagementObjectCollection MOC = MOS.Get();
                    foreach (ManagementObject nvObj in MOC)
                    {
                        // Ports without a PnP ID, such as some virtual ports, are skipped.
                        if (nvObj.Properties["PNPDeviceID"].Value != null)
                        {
                            string PNPDeviceID = nvObj.Properties["PNPDeviceID"].Value.ToString();
                            if (PNPDeviceID.Contains(VID) && PNPDeviceID.Contains(Pid))//VID_1A86&PID_7584在硬件中查看
                            {
                                return nvObj.Properties["DeviceID"].Value.ToString();//DeviceID就是COM口
                            }

                        }
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
