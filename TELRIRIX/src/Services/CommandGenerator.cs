using System.Collections.Generic;
using System.Linq;
using CytaLio;
using CytaLio.XDb;

namespace TELRIRIX.Services
{
    /// <summary>
    /// Hands out the active device's commands by services category, as plain commands or as
    /// command sequences.
    /// </summary>
    public static class CommandGenerator
    {
        private static Device m_ActiveDevice;

        /// <summary>
        /// The device set last.
        /// </summary>
        public static Device ActiveDevice
        {
            get { return m_ActiveDevice; }
        }

        /// <summary>
        /// The device whose commands the next calls hand out.
        /// </summary>
        public static void SetDevice(Device device)
        {
            m_ActiveDevice = device;
        }

        /// <summary>
        /// The device's own command objects of the category, so a read through one of them is seen
        /// by every holder (ScanDevices filters its static commands the same way). Empty with no
        /// device.
        /// </summary>
        public static List<Command> GetPSUCommands(Command.CommandServicesCategory category)
        {
            if (m_ActiveDevice == null || m_ActiveDevice.Commands == null)
                return new List<Command>();
            return m_ActiveDevice.Commands.Where(cmd => cmd.ServicesCategory == category).ToList();
        }

        /// <summary>
        /// New command sequences copied from the device's commands of the category, each with its
        /// own data format, so its data and bit states are its own.
        /// </summary>
        public static List<CommandSequence> GetPSUCommandSequence(Command.CommandServicesCategory category)
        {
            return GetPSUCommands(category).Select(cmd => new CommandSequence
            {
                Address = cmd.Address,
                Register = cmd.Register,
                Name = cmd.Name,
                DataSize = cmd.DataSize,
                Transaction = cmd.Transaction,
                DataFormat = cmd.DataFormat == null ? null : XMLSerializer.CreateObjectDeepCopy(cmd.DataFormat),
                WriteFunctionCode = cmd.WriteFunctionCode,
                ReadFunctionCode = cmd.ReadFunctionCode,
                Data = cmd.Data == null ? null : (byte[])cmd.Data.Clone(),
                Enabled = cmd.Enabled,
                GroupCategory = cmd.GroupCategory,
                Delay = cmd.Delay,
                ServicesCategory = cmd.ServicesCategory,
                EnableLog = cmd.EnableLog,
            }).ToList();
        }
    }
}
