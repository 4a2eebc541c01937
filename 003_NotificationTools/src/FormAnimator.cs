using System;
using System.Drawing;
using System.Windows.Forms;

namespace NotificationTools
{
    /// <summary>
    /// Animates a form as it is shown: with Slide it moves in the given direction into the place
    /// the form was shown at. It moves the window itself, so it needs no user32 calls.
    /// </summary>
    public class FormAnimator
    {
        public enum AnimationMethod
        {
            Slide
        }

        public enum AnimationDirection
        {
            Right,
            Left,
            Down,
            Up
        }

        private const int Steps = 10;

        private readonly Form form;
        private readonly AnimationDirection direction;
        private readonly Timer timer;
        private Point target;
        private int step;

        public FormAnimator(Form inForm, AnimationMethod inMethod, AnimationDirection inDirection, int duration)
        {
            form = inForm;
            direction = inDirection;
            timer = new Timer { Interval = Math.Max(1, duration / Steps) };
            timer.Tick += Move;
            form.Shown += (sender, e) => Start();
        }

        private void Start()
        {
            target = form.Location;
            step = 0;
            form.Location = Offset(Steps);
            timer.Start();
        }

        private void Move(object sender, EventArgs e)
        {
            step++;
            form.Location = Offset(Steps - step);
            if (step >= Steps)
                timer.Stop();
        }

        /// <summary>The place the given number of steps before the target, against the direction.</summary>
        private Point Offset(int stepsLeft)
        {
            int dx = form.Width * stepsLeft / Steps, dy = form.Height * stepsLeft / Steps;
            switch (direction)
            {
                case AnimationDirection.Left:
                    return new Point(target.X + dx, target.Y);
                case AnimationDirection.Right:
                    return new Point(target.X - dx, target.Y);
                case AnimationDirection.Up:
                    return new Point(target.X, target.Y + dy);
                default:
                    return new Point(target.X, target.Y - dy);
            }
        }
    }
}
