// Stand-in for the Unity engine's Rect, written from the game's calls.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        float xMinValue;
        float yMinValue;
        float widthValue;
        float heightValue;

        public Rect(float x, float y, float width, float height)
        {
            xMinValue = x;
            yMinValue = y;
            widthValue = width;
            heightValue = height;
        }

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
        {
            return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        }

        /// <summary>
        /// Read only here, unlike Unity's Rect, whose x, y, width, height and min and max edges can
        /// all be set.
        /// </summary>
        public float x
        {
            get { return xMinValue; }
        }

        public float y
        {
            get { return yMinValue; }
        }

        public float width
        {
            get { return widthValue; }
        }

        public float height
        {
            get { return heightValue; }
        }

        public float xMin
        {
            get { return xMinValue; }
        }

        public float yMin
        {
            get { return yMinValue; }
        }

        public float xMax
        {
            get { return xMinValue + widthValue; }
        }

        public float yMax
        {
            get { return yMinValue + heightValue; }
        }

        public Vector2 size
        {
            get { return new Vector2(widthValue, heightValue); }
        }

        public bool Overlaps(Rect other)
        {
            return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }
}
