using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace dadooGames.UI
{
    /// <summary>
    /// A dialog that shows one slide at a time and steps through them. The content area is sized
    /// for the largest slide, and the current slide is centred in it. The labels are previous, next
    /// and dismiss, in that order.
    /// </summary>
    public class SlideshowDialog : ImageDialog
    {
        private readonly List<Texture2D> slides = new List<Texture2D>();

        /// <summary>
        /// Raised when the current slide changes.
        /// </summary>
        public event EventHandler CurrentIndexChanged;

        public ImageLabel PreviousLabel { get; set; }

        public ImageLabel NextLabel { get; set; }

        public ImageLabel DismissLabel { get; set; }

        public int CurrentIndex { get; private set; }

        public int SlideCount
        {
            get { return slides.Count; }
        }

        /// <summary>
        /// Adds a slide at the end; the first one added is shown first.
        /// </summary>
        public void AddSlide(Texture2D slide)
        {
            slides.Add(slide);
            Image = slides[CurrentIndex];
        }

        /// <summary>
        /// Moves to the next slide; false, and no move, at the last one.
        /// </summary>
        public bool NextSlide()
        {
            return MoveTo(CurrentIndex + 1);
        }

        /// <summary>
        /// Moves to the previous slide; false, and no move, at the first one.
        /// </summary>
        public bool PreviousSlide()
        {
            return MoveTo(CurrentIndex - 1);
        }

        public override void PerformLayout()
        {
            Labels.Clear();
            if (PreviousLabel != null)
                Labels.Add(PreviousLabel);
            if (NextLabel != null)
                Labels.Add(NextLabel);
            if (DismissLabel != null)
                Labels.Add(DismissLabel);
            base.PerformLayout();
        }

        protected override float SetMaximumContentWidth(float width)
        {
            Vector2 largest = Vector2.Zero;
            foreach (Texture2D slide in slides)
                largest = Vector2.Max(largest, FitToWidth(slide, width));
            ContentWidth = largest.X;
            return largest.Y;
        }

        private bool MoveTo(int index)
        {
            if (index < 0 || index >= slides.Count)
                return false;
            CurrentIndex = index;
            Image = slides[index];
            if (CurrentIndexChanged != null)
                CurrentIndexChanged(this, EventArgs.Empty);
            return true;
        }
    }
}
