/*
 * Holds an image's bytes as a base-64 string in StringData, which is what XML serialization
 * writes; Data decodes it on demand and is ignored by the serializer. Bytes arrive through the
 * path constructor, the Path setter or an InitImage overload. Each of these ends in InitImage,
 * which reads the stream and assigns Data, raising DataChanged. An optional ClippingArea shape
 * replaces the element's own bounds for hit testing. It follows the image's transform by receiving
 * a clone whenever that transform changes.
 */
using System;
using System.Collections.Generic;
using ComponentLayer;
using System.Diagnostics;
using System.IO;
using ComponentLayer.Attributes;
using TELVAREN.Tools.Maths;
using ComponentLayer.Elements.Interface;
using System.Xml.Serialization;
namespace ComponentLayer.Elements
{
    [Serializable]
    public class ImageElement : CanvasElement, IImageElement
    {
        /// <summary>
        /// The default of 1 makes the clipping rescale in the ClippingArea setter leave points at
        /// their original size.
        /// </summary>
        private double _ScaleRatio = 1.0f;
        private ShapeElement _ClippingArea;
        public event EventHandler DataChanged;
        public event EventHandler DownloadProgress;

        public ShapeElement ClippingArea
        {
            get
            {
                return this._ClippingArea;
            }
            set
            {
                // Each assignment rescales the shape's points in place by ScaleRatio on both axes.
                // Assigning the same shape again rescales it again, and changing ScaleRatio later
                // does not touch a shape already assigned.
                this._ClippingArea = value;
                if (_ClippingArea != null)
                {
                    for (int i = 0; i < _ClippingArea.Points.Count; i++)
                    {
                        _ClippingArea.Points[i]._Rescale
                            (ScaleRatio, ScaleRatio);
                    }
                }
            }
        }
        public double ScaleRatio
        {
            get
            {
                return _ScaleRatio;
            }
            set
            {
                _ScaleRatio = value;
            }
        }
        public string StringData
        { get; set; }

        [XmlIgnore]
        public byte[] Data
        {
            get
            {
                // A new array is decoded on every read, so editing the returned bytes does not
                // change the element; write Data to change them.
                if (string.IsNullOrEmpty(StringData)) return null;
                return Convert.FromBase64String(StringData);
            }
            set
            {
                // Convert.ToBase64String throws on null, so Data cannot be cleared through this
                // setter. DataChanged is raised with null event args.
                StringData = Convert.ToBase64String(value);
                if (DataChanged != null) DataChanged(this, null);
            }
        }
        private string _Path;  
        public string Path
        {
            get 
            {
                return _Path; 
            }
            set 
            {
                _Path = value;
                // The Path setter treats any extension containing "cnp" as encoded, while the
                // stream constructor asks EFileTypeParser for TELVARENImage instead. A missing
                // file yields a null stream, and InitImage then leaves Data unchanged.
                bool isEncoded = false;
                if (System.IO.Path.GetExtension(value).ToLower().Contains
                  ("cnp"))
                {
                    isEncoded = true;
                }
                InitImage(MakeFileStream(_Path), -1, isEncoded);
            }

        }
        public ImageElement(string path)
            : this(MakeFileStream(path), path)
        {
            // Runs after InitImage, which stores the file's full name when the file exists. For a
            // missing file, the path given is still kept.
            _Path = path;
        }

        public override ETransform Transform
        {
            get
            {
                return base.Transform;
            }
            set
            {

                // The base setter raises the element's TransformChanged. The handler is attached
                // to the new transform so that later changes keep reaching the clipping area.
                base.Transform = value;
                value.TransformChanged += new TransformChangedEventHandler(
                    HandleTransformTransformChanged);
            }
        }
        public ImageElement(Stream stream,string path)
        {
            // Reading Transform here creates the default transform, so the clipping area follows
            // changes even when no transform is ever assigned.
            Transform.TransformChanged += new TransformChangedEventHandler(
                HandleTransformTransformChanged);
            bool isEncoded=false;
            if ((!string.IsNullOrEmpty(path)) &&
                (EFileTypeParser.Parse(path)==EFileType.TELVARENImage))
                isEncoded=true;
            InitImage(stream,isEncoded);
        }

        private void HandleTransformTransformChanged(
            object sender, double deltaX, double deltaY, double scaleX,
              double scaleY, double angle, EVector controlPoint)
        {
            // The clipping area receives a clone, so it moves with the image without sharing a
            // transform object that it could change back.
            if (this.ClippingArea != null)            
                ClippingArea.Transform = Transform.Clone();            
        }
        /// <summary>
        /// The parameterless constructor is what XmlSerializer uses; it loads nothing and
        /// subscribes to no transform.
        /// </summary>
        public ImageElement() { }

        /// <summary>
        /// Returns null for an empty path or a missing file. Otherwise it returns a read-only
        /// stream that also allows other readers, and InitImage closes it after reading.
        /// </summary>
        public static Stream MakeFileStream(string path)
        {
            if ((!string.IsNullOrEmpty(path) 
                && File.Exists(path)))
            {
                return new FileStream(path, FileMode.Open, FileAccess.Read, 
                    FileShare.Read);

            }
            else
                return null;
        }

        #region Image Handling

        public void InitImage(Stream stream)
        {
            InitImage(stream, -1, false);
        }

        public void InitImage(Stream stream, bool isEncoded)
        {
            InitImage(stream, -1, isEncoded);
        }

        public void InitImage(Stream stream, long length)
        {
            InitImage(stream, length, false);
        }

        /// <summary>
        /// A length of -1 reads the whole stream, as for file streams; otherwise that many bytes are
        /// read, with progress reported.
        /// </summary>
        public void InitImage(Stream stream,long length, bool isEncoded)
        {
            if (stream != null)
            {
                byte[] result = null;
                FileStream file = stream as FileStream;
                // File streams and a negative length read everything at once; any other stream is
                // read byte by byte for exactly length bytes.
                if (file != null || length < 0)
                {
                    
                    if (isEncoded)
                    {
                        // Closing the reader also closes the stream. The first character is
                        // dropped before the text goes through StringHelper.DecodeFrom64 and then
                        // base-64 decoding into bytes.
                        StreamReader reader = new StreamReader(stream);
                        string _data = reader.ReadToEnd();
                        reader.Close();
                        reader.Dispose();
                        _data = _data.Substring(1);
                        _data = StringHelper.DecodeFrom64(_data);
                        result= Convert.FromBase64String(_data);                        
                    }
                    else
                    {
                        // The whole length is requested in a single Read call, and the stream is
                        // then closed.
                        result = new byte[stream.Length];
                        stream.Read(result, 0, (int)stream.Length);
                        stream.Close();
                    }
                    // A stream with no file keeps the path given.
                    string path = file != null ? file.Name : _Path;
                    _Path = path;
                    // A file whose name contains "tmp", as the downloader names its files, is
                    // deleted after loading; a failed delete is only logged to the console.
                    if (file != null && System.IO.Path.GetFileName(path).Contains("tmp"))
                    {
                        try
                        {
                            File.Delete(path);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.Message);
                            Console.WriteLine(e.StackTrace);
                        }
                    }
                }
                else
                {
                    // Progress is i/length as a percent, so a length of 200 reports 50 at byte
                    // 100, with a final 100 after the loop. A stream shorter than length makes
                    // ReadByte throw EndOfStreamException, and disposing the reader closes the
                    // stream.
                    using (BinaryReader breader = new BinaryReader(stream))
                    {                        
                        List<byte> contents = new List<byte>();
                        for (int i=0;i<length;i++)
                        {
                            contents.Add(breader.ReadByte());
                            OnDownloadProgress((int)(((double)i / length) * 100));
                        }
                        OnDownloadProgress(100);
                        result = contents.ToArray();
                    }
                }
                // Assigning through Data stores the base-64 text and raises DataChanged, so
                // listeners see the new image only after reading has finished.
                Data = result;
            }
        }

        private void OnDownloadProgress(int ratio)
        {
            // The percentage is passed as the sender argument, a boxed int, with null event args,
            // so handlers must cast sender.
            if (DownloadProgress != null) DownloadProgress(ratio, null);
        }
        #endregion

        public override bool HitTest(EVector point)
        {
            // With a clipping shape, only the clipped region counts as the image for hit and
            // selection tests.
            if (ClippingArea != null)
                return ClippingArea.HitTest(point);
            return base.HitTest(point);
        }

        public override bool IntersectsWith(List<EVector> polygon)
        {
            if (ClippingArea != null)
                return ClippingArea.IntersectsWith(polygon);
            return base.IntersectsWith(polygon);
        }
    }
}
