/*
 * Visits an OpenHardwareMonitor computer to refresh its readings. Each hardware node is updated
 * and its sub-hardware is visited in turn; parameters and sensors are ignored.
 */
using OpenHardwareMonitor.Hardware;

namespace Hidpanel.Hardware
{
    public class HardwareVistitor : IVisitor
    {
        void IVisitor.VisitComputer(IComputer computer)
        {
            computer.Traverse(this);
        }
        void IVisitor.VisitHardware(IHardware hardware)
        {

            hardware.Update();
            foreach (IHardware subHardware in hardware.SubHardware) { subHardware.Accept(this); }
        }

        void IVisitor.VisitParameter(IParameter parameter)
        {
        }

        void IVisitor.VisitSensor(ISensor sensor)
        {
        }
    }
}
