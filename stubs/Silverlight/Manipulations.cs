// Stand-in for the Manipulate2DBehavior over System.Windows.Input.Manipulations: turns the touch
// points reported for its element into manipulation events, all computed from the points.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace System.Windows.Input.Manipulations
{
    /// <summary>
    /// A manipulation runs from the first finger down to the last one up (then through inertia when
    /// IsInertial). Its origin is where it started; translation follows the fingers' centre, scale
    /// and expansion their mean distance from it. A finger coming or going moves neither.
    /// </summary>
    public class Manipulate2DBehavior : Behavior<UIElement>
    {
        private const int InertiaInterval = 16;
        private readonly Dictionary<int, Point> _fingers = new Dictionary<int, Point>();
        private readonly DispatcherTimer _inertia = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(InertiaInterval) };
        private Point _origin, _centre;
        private double _spread;
        private int _time;
        private ManipulationDelta2D _cumulative;
        private ManipulationVelocities2D _velocities;

        public Manipulate2DBehavior()
        {
            this._inertia.Tick += this.HandleInertiaTick;
        }

        public bool IsInertial { get; set; }

        /// <summary>In pixels per millisecond squared.</summary>
        public double InertiaDeceleration { get; set; }

        public event EventHandler<Manipulation2DStartedEventArgs> ManipulationStarted;
        public event EventHandler<Manipulation2DDeltaEventArgs> ManipulationDelta;
        public event EventHandler<Manipulation2DCompletedEventArgs> ManipulationCompleted;

        internal void Report(TouchAction action, int id, Point position, int timestamp)
        {
            if (this._fingers.Count == 0 && action == TouchAction.Down)
            {
                if (this._inertia.IsEnabled)
                {
                    this.Complete();
                }
                this._origin = position;
                this._cumulative = new ManipulationDelta2D(0, 0, 1, 0);
                this._velocities = new ManipulationVelocities2D(0, 0);
                this.ManipulationStarted?.Invoke(this, new Manipulation2DStartedEventArgs(position));
            }
            if (action == TouchAction.Up)
            {
                this._fingers.Remove(id);
            }
            else
            {
                this._fingers[id] = position;
            }
            if (this._fingers.Count == 0)
            {
                var moving = this._velocities.LinearVelocityX != 0 || this._velocities.LinearVelocityY != 0;
                if (this.IsInertial && moving)
                {
                    this._inertia.Start();
                }
                else
                {
                    this.Complete();
                }
                return;
            }
            var centre = new Point(this._fingers.Values.Average(p => p.X), this._fingers.Values.Average(p => p.Y));
            var spread = this._fingers.Values.Average(p => Math.Sqrt(Math.Pow(p.X - centre.X, 2) + Math.Pow(p.Y - centre.Y, 2)));
            if (action == TouchAction.Move)
            {
                var elapsed = Math.Max(1, timestamp - this._time);
                var delta = new ManipulationDelta2D(centre.X - this._centre.X, centre.Y - this._centre.Y,
                    this._spread > 0 ? spread / this._spread : 1, spread - this._spread);
                this._velocities = new ManipulationVelocities2D(delta.TranslationX / elapsed, delta.TranslationY / elapsed);
                this.RaiseDelta(delta);
            }
            this._centre = centre;
            this._spread = spread;
            this._time = timestamp;
        }

        /// <summary>After release the fingers' last velocity carries on, slowed by InertiaDeceleration until it stops.</summary>
        private void HandleInertiaTick(object sender, EventArgs e)
        {
            var velocityX = this._velocities.LinearVelocityX;
            var velocityY = this._velocities.LinearVelocityY;
            var speed = Math.Sqrt(velocityX * velocityX + velocityY * velocityY);
            var slowed = Math.Max(0, speed - this.InertiaDeceleration * InertiaInterval);
            var travel = (speed + slowed) / 2 * InertiaInterval / speed;
            this._velocities = new ManipulationVelocities2D(velocityX * slowed / speed, velocityY * slowed / speed);
            this.RaiseDelta(new ManipulationDelta2D(velocityX * travel, velocityY * travel, 1, 0));
            if (slowed == 0)
            {
                this.Complete();
            }
        }

        private void RaiseDelta(ManipulationDelta2D delta)
        {
            this._cumulative = this._cumulative.Add(delta);
            this.ManipulationDelta?.Invoke(this, new Manipulation2DDeltaEventArgs(this._origin, delta, this._cumulative, this._velocities));
        }

        private void Complete()
        {
            this._inertia.Stop();
            this.ManipulationCompleted?.Invoke(this, new Manipulation2DCompletedEventArgs(this._origin, this._cumulative, this._velocities));
        }
    }

    /// <summary>
    /// Unlike the ManipulationDelta2D of System.Windows.Input.Manipulations, this stub has no
    /// Rotation, and it sets both ScaleX and ScaleY from one value and both ExpansionX and
    /// ExpansionY from one value.
    /// </summary>
    public class ManipulationDelta2D
    {
        internal ManipulationDelta2D(double translationX, double translationY, double scale, double expansion)
        {
            this.TranslationX = translationX;
            this.TranslationY = translationY;
            this.ScaleX = this.ScaleY = scale;
            this.ExpansionX = this.ExpansionY = expansion;
        }

        public double TranslationX { get; private set; }

        public double TranslationY { get; private set; }

        public double ScaleX { get; private set; }

        public double ScaleY { get; private set; }

        public double ExpansionX { get; private set; }

        public double ExpansionY { get; private set; }

        internal ManipulationDelta2D Add(ManipulationDelta2D delta)
        {
            return new ManipulationDelta2D(this.TranslationX + delta.TranslationX, this.TranslationY + delta.TranslationY,
                this.ScaleX * delta.ScaleX, this.ExpansionX + delta.ExpansionX);
        }
    }

    /// <summary>In pixels per millisecond.</summary>
    public class ManipulationVelocities2D
    {
        /// <summary>
        /// Only linear velocity is kept here; the library's ManipulationVelocities2D also gives
        /// angular and expansion velocities.
        /// </summary>
        internal ManipulationVelocities2D(double linearVelocityX, double linearVelocityY)
        {
            this.LinearVelocityX = linearVelocityX;
            this.LinearVelocityY = linearVelocityY;
        }

        public double LinearVelocityX { get; private set; }

        public double LinearVelocityY { get; private set; }
    }

    public class Manipulation2DStartedEventArgs : EventArgs
    {
        internal Manipulation2DStartedEventArgs(Point origin)
        {
            this.OriginX = origin.X;
            this.OriginY = origin.Y;
        }

        public double OriginX { get; private set; }

        public double OriginY { get; private set; }
    }

    public class Manipulation2DDeltaEventArgs : Manipulation2DStartedEventArgs
    {
        internal Manipulation2DDeltaEventArgs(Point origin, ManipulationDelta2D delta, ManipulationDelta2D cumulative, ManipulationVelocities2D velocities)
            : base(origin)
        {
            this.Delta = delta;
            this.Cumulative = cumulative;
            this.Velocities = velocities;
        }

        public ManipulationDelta2D Delta { get; private set; }

        public ManipulationDelta2D Cumulative { get; private set; }

        public ManipulationVelocities2D Velocities { get; private set; }
    }

    public class Manipulation2DCompletedEventArgs : Manipulation2DStartedEventArgs
    {
        internal Manipulation2DCompletedEventArgs(Point origin, ManipulationDelta2D total, ManipulationVelocities2D velocities)
            : base(origin)
        {
            this.Total = total;
            this.Velocities = velocities;
        }

        public ManipulationDelta2D Total { get; private set; }

        public ManipulationVelocities2D Velocities { get; private set; }
    }
}
