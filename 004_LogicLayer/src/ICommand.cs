/*
 * A reversible step: Execute applies it and UnExecute reverses it, with a settable Timestamp and a
 * fixed Type.
 */
using System;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;

namespace LogicLayer
{
        public interface ICommand
        {
            CommandType Type { get; }

            DateTime Timestamp { get; set; }

            void Execute();
            void UnExecute();
        }    
}
