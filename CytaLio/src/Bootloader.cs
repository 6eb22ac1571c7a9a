namespace CytaLio
{
    
    /// <summary>
    /// Bootloader.
    /// </summary>
    public class Bootloader
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CytaLio.Bootloader"/> class.
        /// </summary>
        public Bootloader()
        {
            // The parameterless constructor fills the fields with prompt text so a new entry shows
            // editable placeholders.
            OptionName = "Enter BootName Option";
            Syntax = "Enter Syntax";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CytaLio.Bootloader"/> class.
        /// </summary>
        /// <param name="optionName">Option name.</param>
        /// <param name="syntax">Syntax.</param>
        public Bootloader(string optionName, string syntax)
        {
            OptionName = optionName;
            Syntax = syntax;
        }
        
        /// <summary>
        /// Gets or sets the name of the option.
        /// </summary>
        /// <value>The name of the option.</value>
        public string OptionName { get; set; }
        /// <summary>
        /// Gets or sets the syntax.
        /// </summary>
        /// <value>The syntax.</value>
        public string Syntax { get; set; }
        
    }
}
