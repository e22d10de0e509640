/*
 * A context-menu item that replaces selected ink with recognised text. It is visible only while
 * the selection is a stroke or a group. On click it recognises the selection and builds a text
 * element from the first result, using the selection's transform. It then deletes the selection
 * through the project and raises a Finish update.
 */
using System;
using TELVAREN.Tools.Maths;
using ComponentLayer.Elements.Interface;
using ComponentLayer.Elements;
using ComponentLayer;
using LogicLayer.ActionLayer.Interface;
using LogicLayer.ActionLayer;
using LogicLayer.Data;

namespace LogicLayer
{
	public class RecogniseMenu : MenuElement
	{
		public event ActionUpdateEventHandler Update;

		private string _Header = "Recognise";
		public override string Header
		{
			get { return this._Header; }
		}

		public override ICanvasElement SelectedElement
		{
			get
			{
				return base.SelectedElement;
			}
			set
			{
				base.SelectedElement = value;
				if (value is IStrokeElement || value is IElementGroup)
				{
					IsVisible = true;
				}
				else
				{
					IsVisible = false;
				}
			}
		}

		/// <summary>
		/// Although named Factory, this is the project; it supplies the new text element and
		/// performs the delete.
		/// </summary>
		private IProject Factory;
		private IHandwritingRecognition Reco;

		private string LastRecognitionResult;
		
		public RecogniseMenu(IProject factory)
		{
			this.Factory = factory;
			Reco = new Ink2TextHandwritingRecognition();
		}

		public override void OnClick()
		{
			if (SelectedElement != null)
			{
				try
				{
					String[] recoResults = Reco.Recognise(SelectedElement);
					// With no results nothing changes and no update is raised; only an exception
					// raises the Error update.
					if (recoResults != null && recoResults.Length > 0)
					{
						LastRecognitionResult = recoResults[0];
						ITextElement text = Factory.NewText();
						text.Text = LastRecognitionResult;
						text.Fill = LogicLayer.Data.Settings.Instance.Fill;
						text.Transform = SelectedElement.Transform.Clone();
						if (text != null)
						{
							text.Invalidate();
						}

						Factory.Delete(SelectedElement);
						if (Update != null)
						{
							Update(this, new ActionUpdateEventArgs(ActionType.HandwritingRecognition, ActionState.Finish));
						}
					}
				}
				catch (Exception exc)
				{
					Console.WriteLine(exc.Message);
					Console.WriteLine(exc.StackTrace);
					if (Update != null)
					{
						Update(this, new ActionUpdateEventArgs(ActionType.HandwritingRecognition, ActionState.Error));
					}
				}
			}
		}
	}
}
