/*
 * Computes the vector from one point to another and its Euclidean length; for example, (1,1) to
 * (4,5) gives (3,4), length 5.
 */
using System;
using System.Windows;

namespace Wintellect.Touch
{
    internal static class PointExtensions
    {
        public static Point Delta(this Point reference, Point newLocation)
        {
            return new Point(newLocation.X - reference.X, newLocation.Y - reference.Y);
        }

        public static double Offset(this Point offset)
        {
            return Math.Sqrt(Math.Pow(offset.X, 2) + Math.Pow(offset.Y, 2));
        }
    }
}
