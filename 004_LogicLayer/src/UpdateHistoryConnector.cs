/*
 * Feeds action updates into a HistoryWorker as undoable commands. Start subscribes to the action
 * layer and Dispose unsubscribes, and updates are ignored until both UpdateUser and Page are set.
 * A command arriving within 40 milliseconds of the last recorded one is merged with it into a
 * CommandList, so they undo as one step.
 */
using System;
using System.Linq;
using LogicLayer.ActionLayer;

namespace LogicLayer
{
    public class UpdateHistoryConnector : IDisposable
    {
        IActionLayer UpdateSource;

        public HistoryWorker UpdateUser { get; set; }
        public IElementPage Page { get; set; }

        public UpdateHistoryConnector(IActionLayer updateSource)
        {
            UpdateSource = updateSource;
        }

        public void Start()
        {
            UpdateSource.Update += HandleUpdateSourceUpdate;
        }

        public void Dispose()
        {
            UpdateSource.Update -= HandleUpdateSourceUpdate;
        }

        private void HandleUpdateSourceUpdate(object sender, ActionUpdateEventArgs args)
        {
            if (UpdateUser != null && Page != null)
            {
                ICommand command = UpdateCommandParser.Parse(args, Page);

                if (command != null)
                {
                    command.Timestamp = DateTime.Now;
                    if (UpdateUser.Last != null)
                    {
                        // The merged list's timestamp moves to the newest command, so a chain of
                        // updates each less than 40 ms apart keeps merging. Example: commands at
                        // 0, 30 and 60 ms become one list, although the first and last are 60 ms
                        // apart.
                        if ((command.Timestamp - UpdateUser.Last.Timestamp).TotalMilliseconds < 40)
                        {
                            if (UpdateUser.Last is CommandList)
                            {
                                CommandList list = UpdateUser.Last as CommandList;
                                list.Add(command);
                                list.Timestamp = command.Timestamp;
                            }
                            else
                            {
                                // A single earlier command is wrapped with the new one, and the
                                // list replaces Last in place rather than being added as a new
                                // entry.
                                CommandList list = new CommandList();
                                list.Timestamp = command.Timestamp;
                                list.Add(UpdateUser.Last);
                                list.Add(command);
                                UpdateUser.Last = list;
                            }
                        }
                        else
                        {
                            UpdateUser.AddDone(command);
                        }
                    }
                    else
                    {
                        UpdateUser.AddDone(command);
                    }
                }
            }
        }
    }
}
