/*
 * Maps key names, given as strings, to shortcut commands, using one static flag that every caller
 * shares. A Control_L or Control_R key sets the flag, and only DisableShortcut clears it.
 * Releasing Control does not clear it. While the flag is set, c, v, x, y and z in either case give
 * Copy, Paste, Cut, Redo and Undo.
 */
using System;
namespace LogicLayer
{
    public class KeyBoardShortcutsHelper
    {
        static bool IsControlDown = false;
        public static KBShortCuts ActionForKeyPress(string key)
        {
            Console.WriteLine(key);
            if (key == "Control_L" || key=="Control_R")
            {
                IsControlDown = true;
            }
            else
            {
                // While the flag is set, Delete and BackSpace are not checked, so they return
                // none, as do letters with no case below.
                if (IsControlDown)
                {
                    switch (key)
                    {
                        case "c":
                            return KBShortCuts.Copy;
                        case "C":
                            return KBShortCuts.Copy;
                        case "v":
                            return KBShortCuts.Paste;
                        case "V":
                            return KBShortCuts.Paste;
                        case "x":
                            return KBShortCuts.Cut;
                        case "X":
                            return KBShortCuts.Cut;
                        case "y":
                            return KBShortCuts.Redo;
                        case "Y":
                            return KBShortCuts.Redo;
                        case "z":
                            return KBShortCuts.Undo;
                        case "Z":
                            return KBShortCuts.Undo;
                    }
                }
                else if (key == "Delete")
                {
                    return KBShortCuts.Delete;
                }
                 else if (key == "BackSpace")
                {
                    return KBShortCuts.BackSpace;
                }
            }
            // Control presses themselves also end here and return none.
            return KBShortCuts.none;
        }


        public static void DisableShortcut()
        {
            IsControlDown = false;
        }
    }

}
