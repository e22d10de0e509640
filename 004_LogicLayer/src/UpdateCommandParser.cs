/*
 * Turns one action update into an undoable command, or null when there is nothing to record. Add
 * and Remove map directly. Manipulation, stroke thickness and stroke colour pair a list of earlier
 * values with the non-group elements under the selection, in visit order, inside a CommandList.
 * Fill and text edits make a single command for the selection itself.
 */
using System;
using System.Collections.Generic;
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer.ActionLayer;

namespace LogicLayer
{
    public class UpdateCommandParser
    {
        public static ICommand Parse(ActionUpdateEventArgs args, IElementPage page)
        {
            // Nothing is recorded without a selection or when the selection is not tracked.
            if (args.SelectedElement == null || !args.SelectedElement.IsTracked)
                return null;

            switch (args.Type)
            {
                case ActionType.Add:
                    return new AddCommand(page, args.SelectedElement);
                case ActionType.Remove:
                    return new RemoveCommand(page, args.SelectedElement);
                case ActionType.Manipulation:
                    // Transforms are recorded only when the manipulation finishes, so intermediate
                    // steps produce no commands.
                    if (args.State == ActionState.Finish && args.Args is List<ETransform>)
                    {
                        List<ETransform> transList = (List<ETransform>)args.Args;

                        // unsyncCounter indexes the list as elements are visited; elements beyond
                        // its length are skipped and extra entries ignored. Example: three strokes
                        // with two transforms give two commands, and an empty list gives an empty
                        // CommandList rather than null.
                        int unsyncCounter = 0;
                        CommandList record = new CommandList();
                        args.SelectedElement.Execute(delegate(ICanvasElement element)
                        {
                            if (!(element is IElementGroup))
                            {
                                if (transList.Count > 0 && transList.Count > unsyncCounter)
                                {
                                    record.Add(new TransformCommand(element, element.Transform.Clone(), transList[unsyncCounter].Clone()));
                                    unsyncCounter++;
                                }
                            }
                        }, false, false);
                        return record;
                    }
                    break;
                case ActionType.StrokeThickness:
                    // Unlike the manipulation case, thickness is recorded in any state, provided
                    // the arguments are a list of doubles.
                    if (args.Args is List<double>)
                    {
                        List<double> thicknessList = (List<double>)args.Args;

                        int unsyncCounter = 0;
                        CommandList record = new CommandList();
                        args.SelectedElement.Execute(delegate(ICanvasElement element)
                        {
                            if (!(element is IElementGroup))
                            {
                                if (thicknessList.Count > 0 && thicknessList.Count > unsyncCounter)
                                {
                                    // The current thickness becomes the value Execute applies, and
                                    // the list entry becomes the value UnExecute restores.
                                    record.Add(new StrokeThicknessCommand(element, element.StrokeThickness, thicknessList[unsyncCounter]));
                                    unsyncCounter++;
                                }
                            }
                        }, false, false);
                        return record;
                    }
                    break;
                case ActionType.StrokeColor:
                    if (args.Args is List<EColor>)
                    {
                        List<EColor> colorList = (List<EColor>)args.Args;
                        int unsyncCounter = 0;
                        CommandList record = new CommandList();
                        args.SelectedElement.Execute(delegate(ICanvasElement element)
                        {
                            if (!(element is IElementGroup))
                            {
                                if (colorList.Count > 0 && colorList.Count > unsyncCounter)
                                {
                                    // The stroke case passes false as the last flag, and the fill
                                    // case below passes true.
                                    record.Add(new BrushCommand(element, element.Stroke, colorList[unsyncCounter], false));
                                    unsyncCounter++;
                                }
                            }
                        }, false, false);
                        return record;
                    }
                    break;
                case ActionType.Fill:
                    if (args.Args is EColor)
                    {
                        // Fill is recorded once for the selection itself, not per child.
                        return new BrushCommand(args.SelectedElement, args.SelectedElement.Fill, args.Args as EColor, true);
                    }
                    break;
                case ActionType.TextEdit:
                    // Text edits need TextInfo arguments and a text element selection; otherwise
                    // the break leads to null.
                    if (args.Args is TextInfo && args.SelectedElement is ITextElement)
                    {
                        return new TextEditCommand(args.Args as TextInfo, args.SelectedElement as ITextElement);
                    }
                    break;
                default:
                    break;
            }
            return null;
        }
    }
}
