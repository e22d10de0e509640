/*
 * Undoable text edit: Execute sets the element's Info to TextDetails, and UnExecute puts
 * PrevTextDetails back.
 */
using System;
using ComponentLayer;

namespace LogicLayer
{
    public class TextEditCommand:ICommand
    {
        #region Properties
        public CommandType Type { get { return CommandType.TextEdit; } }
        public DateTime Timestamp { get; set; }
        public TextInfo TextDetails { get; set; }
        public TextInfo PrevTextDetails { get; set; }
        public ITextElement Element { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// The given details become the state to restore, and the element's Info at construction
        /// becomes the state to reapply; a null element fails here.
        /// </summary>
        public TextEditCommand(TextInfo details, ITextElement element)
        {
            this.PrevTextDetails = details;
            this.TextDetails = element.Info;
            this.Element = element;
        }
        #endregion

        #region Methods
        public void Execute()
        {
            this.Element.Info = TextDetails;
        }

        public void UnExecute()
        {
            this.Element.Info = this.PrevTextDetails;
        }
        #endregion
    }
}
