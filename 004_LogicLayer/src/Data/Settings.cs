/*
 * Holds one shared set of drawing and service settings, created on the first read of Instance.
 * Stroke, StrokeThickness and Fill each raise their own change event after every set. The event
 * data is null, so listeners read the property itself. The search address and the video device
 * folder are read once, at construction, from environment variables, with built-in defaults.
 */
using System;
using ComponentLayer;
using ComponentLayer.Elements.Interface;

namespace LogicLayer.Data
{
    public class Settings
    {
        private static Settings _Instance;
        private EColor _Stroke;
        private double _StrokeThickness;
        private EColor _Fill;

        public static Settings Instance
        {
            get
            {
                // The object is built on the first read only, and later reads return that same
                // object.
                if (_Instance == null)
                {
                    _Instance = new Settings();
                }
                return _Instance;
            }
        }


        /// <summary>
        /// Private, so Instance is the only way to get settings. The setters run here before anyone
        /// can subscribe, so these first values reach no listener.
        /// </summary>
        private Settings()
        {
            Fill = EColor.White;
            Stroke = EColor.Black;
            StrokeThickness = 2;
            Pen = PenStyle.PenNormal;
            // ?? uses the default only when the variable is not set at all.
            SearchAddress = Environment.GetEnvironmentVariable("INTELLISPACE_SEARCH_ADDRESS") ?? "http://203.0.113.10:8080/search/getResults";
            VideoDeviceFolder = Environment.GetEnvironmentVariable("INTELLISPACE_VIDEO_DEVICES") ?? "/sys/class/video4linux";
        }

        /// <summary>
        /// The address of the image search service; the environment variable
        /// INTELLISPACE_SEARCH_ADDRESS sets it at start.
        /// </summary>
        public string SearchAddress { get; set; }

        /// <summary>
        /// The folder in which the kernel lists the video devices; the environment variable
        /// INTELLISPACE_VIDEO_DEVICES sets it at start.
        /// </summary>
        public string VideoDeviceFolder { get; set; }


        public event EventHandler FillChanged;
        public event EventHandler StrokeChanged;
        public event EventHandler StrokeThicknessChanged;

        public EColor Stroke
        {
            get { return _Stroke; }
            set
            {
                // The first set creates an owned color. Later sets copy R, G and B into it, so
                // Stroke keeps returning the same object and its other fields keep their first
                // values. A null value throws when R is read.
                if (_Stroke == null)
                {
                    _Stroke = new EColor(255, 0, 0, 0);
                }
                _Stroke.R = value.R;
                _Stroke.G = value.G;
                _Stroke.B = value.B;
                if (StrokeChanged != null)
                {
                    StrokeChanged(this, null);
                }
            }
        }

        public PenStyle Pen { get; set; }

        public double StrokeThickness
        {
            get { return _StrokeThickness; }
            set
            {
                _StrokeThickness = value;
                if (StrokeThicknessChanged != null)
                {
                    StrokeThicknessChanged(this, null);
                }
            }
        }

        public string StampPath { get; set; }

        public EColor Fill
        {
            get { return _Fill; }
            set
            {
                _Fill = value;
                if (FillChanged != null)
                {
                    FillChanged(this, null);
                }
            }
        }
    }
}
