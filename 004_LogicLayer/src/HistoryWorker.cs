using System.Collections.Generic;

namespace LogicLayer
{
    /// <summary>
    /// The undo and redo history of one page. A new command clears what could be redone.
    /// </summary>
    public class HistoryWorker
    {
        private readonly Stack<ICommand> Done = new Stack<ICommand>();
        private readonly Stack<ICommand> Undone = new Stack<ICommand>();

        /// <summary>
        /// The most recent command; setting it replaces that command in place. Null when nothing
        /// is done.
        /// </summary>
        public ICommand Last
        {
            get { return Done.Count > 0 ? Done.Peek() : null; }
            set
            {
                if (Done.Count > 0) Done.Pop();
                Done.Push(value);
            }
        }

        public void AddDone(ICommand command)
        {
            Done.Push(command);
            Undone.Clear();
        }

        public void Undo()
        {
            if (Done.Count == 0) return;
            ICommand command = Done.Pop();
            command.UnExecute();
            Undone.Push(command);
        }

        public void Redo()
        {
            if (Undone.Count == 0) return;
            ICommand command = Undone.Pop();
            command.Execute();
            Done.Push(command);
        }
    }
}
