using System.Collections.Generic;
using CytaLio;

namespace TELRIRIX.Services
{
    /// <summary>
    /// One module slot: whether a module is there, and its static information commands.
    /// </summary>
    public class ModuleCommandService
    {
        public bool IsPresent { get; set; }
        public List<Command> StaticCommands { get; set; } = new List<Command>();
    }
}
