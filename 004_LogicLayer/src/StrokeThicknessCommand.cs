/*
 * Undoable change of one element's stroke thickness: Execute applies LineStyle and UnExecute
 * restores PrevLineStyle, and both do nothing when Element is null.
 */
using System;
using ComponentLayer.Elements.Interface;

namespace LogicLayer
{
    public class StrokeThicknessCommand:ICommand
    {
        #region Properties
        /// <summary>
        /// The reported command type is LineStyle, and Timestamp is left for the caller to set.
        /// </summary>
        public CommandType Type { get { return CommandType.LineStyle; } }
        public DateTime Timestamp { get; set; }
        public ICanvasElement Element { get; set; }
        public double LineStyle { get; set; }
        public double PrevLineStyle { get; set; }
        #endregion

        #region Variables
        private ICanvasElement _Element;
        #endregion

        #region Constructor
        /// <summary>
        /// UpdateCommandParser passes the element's current thickness as the new value and the
        /// recorded earlier one as the old value.
        /// </summary>
        public StrokeThicknessCommand(ICanvasElement element, double newthickness, double oldthickness)
        {
            this.Element = element;
            this.LineStyle = newthickness;
            this.PrevLineStyle = oldthickness;
        }
        #endregion

        #region Methods
        public void Execute()
        {
            if (this.Element != null)
            {
                this.Element.StrokeThickness = this.LineStyle;
            }
        }

        public void UnExecute()
        {
            if (this.Element != null)
            {
                this.Element.StrokeThickness = this.PrevLineStyle;
            }
        }
        #endregion
    }
}
