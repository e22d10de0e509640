using System;
using System.Collections.Generic;

namespace LogicLayer
{
    /// <summary>
    /// Commands done together: Execute runs them in order, UnExecute reverts them last first.
    /// </summary>
    public class CommandList : ICommand
    {
        private readonly List<ICommand> Commands = new List<ICommand>();

        public CommandType Type { get { return CommandType.List; } }
        public DateTime Timestamp { get; set; }

        public void Add(ICommand command)
        {
            Commands.Add(command);
        }

        public void Execute()
        {
            foreach (ICommand c in Commands) c.Execute();
        }

        public void UnExecute()
        {
            for (int i = Commands.Count - 1; i >= 0; i--) Commands[i].UnExecute();
        }
    }
}
