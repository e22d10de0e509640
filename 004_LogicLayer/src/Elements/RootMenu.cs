/*
 * Menu element with the fixed header ">"; it adds nothing else to MenuElement.
 */
using ComponentLayer.Elements;

namespace LogicLayer.Elements
{
    public class RootMenu : MenuElement
    {
        public RootMenu() {
        }

        public override string Header
        {
            get
            {
                return ">";
            }
        }

    }
}
