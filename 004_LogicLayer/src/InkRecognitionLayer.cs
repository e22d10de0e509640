/*
 * Adds handwriting recognition on top of normal stroke drawing. Each finished stroke is added to a
 * shared buffer, and a 2000 ms timer restarts after every stroke. When the timer fires, the
 * buffered strokes are recognised as one block. The first result becomes a text element with the
 * buffer's transform, the strokes are marked deleted, and a Finish update carries both the strokes
 * and the text. A lock guards the buffer, because the timer's Elapsed handler runs on a
 * thread-pool thread while pointer events add strokes.
 */
using System;
using TELVAREN.Tools.Maths;
using ComponentLayer.Elements.Interface;
using ComponentLayer.Elements;
using ComponentLayer;
using LogicLayer.ActionLayer;
using LogicLayer.ActionLayer.Interface;
using System.Timers;
using LogicLayer.Data;


namespace LogicLayer
{
	public class InkRecognitionLayer : StrokeLayer
	{
		private ElementGroup StrokeBuffer;
		private Timer RecoTimer;

		private IHandwritingRecognition Reco;

		public InkRecognitionLayer(ISelectionLayer selection, IFactory factory, IProject project)
			:
				base(selection, factory, project)
		{
			Reco = new Ink2TextHandwritingRecognition();
			RecoTimer = new Timer();
			RecoTimer.Elapsed += new ElapsedEventHandler(HandleRecoTimerElapsed);
			RecoTimer.Interval = 2000;
			RecoTimer.AutoReset = true;
			StrokeBuffer = new ElementGroup();
			this.TrackChildren = false;
		}

		void HandleRecoTimerElapsed(object sender, ElapsedEventArgs e)
		{
			// AutoReset is true, so the timer is stopped first to keep it from firing again while
			// this block is handled.
			RecoTimer.Stop();
			// The buffer is held while it is recognised, so a stroke ending meanwhile waits and
			// joins the next block.
			lock (StrokeBuffer)
			{
				try
				{
					if (StrokeBuffer.Count > 0)
					{
						String[] recoResults = Reco.Recognise(StrokeBuffer);
						if (recoResults != null && recoResults.Length > 0)
						{
							ITextElement text = Factory.NewText();
							text.Text = recoResults[0];
							text.Fill = LogicLayer.Data.Settings.Instance.Fill;
							text.Transform = StrokeBuffer.Transform.Clone();
							if (text != null)
							{
								text.NeedsInvalidate = true;
							}

							StrokeBuffer.Execute(args => { if (args != null) args.MarkedDeleted = true; });
							base.OnActionUpdate(ActionType.HandwritingRecognition, ActionState.Finish,
								new HandwritingRecognitionArgs(this.StrokeBuffer, text));
						}
					}
				}
				catch (Exception exc)
				{
					Console.WriteLine(exc.Message);
					Console.WriteLine(exc.StackTrace);
				}
				// This sits after the catch, so the buffer is emptied even when recognition fails
				// or returns no result.
				StrokeBuffer.Clear();
			}
		}

		#region IActionLayer Members

		public override void PointerDown(int id, EVector p, object source)
		{
			if (this.IsEnabled)
			{
				// Stopping on pointer down keeps recognition from starting while a new stroke is
				// being drawn.
				RecoTimer.Stop();
			}
			base.PointerDown(id, p, source);
		}

		public override void PointerMove(int id, EVector p, object source)
		{
			base.PointerMove(id, p, source);
		}

		public override void PointerUp(int id, EVector p, object source)
		{
			if (this.IsEnabled && CurrentStrokes.ContainsKey(id))
			{
				lock (StrokeBuffer)
				{
					// The stroke is read from CurrentStrokes by pointer id before the base handler
					// runs.
					this.StrokeBuffer.Add(this.CurrentStrokes[id]);
				}

				// Stop then Start restarts the full 2000 ms wait, so recognition runs only after
				// two seconds with no stroke ending.
				RecoTimer.Stop();
				RecoTimer.Start();
			}

			base.PointerUp(id, p, source);
		}

		#endregion
	}
}
