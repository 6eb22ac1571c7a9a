using CytaLio;

namespace TELRIRIX.Services.BackEnd_Services
{
    /// <summary>
    /// The change state of one configuration register: a copy of its command, whose Select marks
    /// the register as changed and whose Data holds the value to write.
    /// </summary>
    public class BasicConfigurationChangeFlag
    {
        public CommandSequence CommandReference { get; set; }
    }
}
