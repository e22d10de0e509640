using System;

namespace TELVAREN.Tools.Maths
{
    /// <summary>
    /// This class has a vector data strucure (X and Y)
    /// This also includes functions that are commonly used in transformation for doing specific vector mathematical functions. 
    /// </summary>
    [Serializable]
    public class EVector
    {
        /// <summary>
        /// Convention: methods with a leading underscore change this instance and return it; the
        /// plain ones return a new vector.
        /// </summary>
        private double _X = 0;
        private double _Y = 0;


        #region Properties

        /// <summary>
        /// Returns the X value of the vector. 
        /// </summary>
        /// <remarks></remarks>
        public double X
        {
            get { return _X; }
            set { _X = value; }
        }

        /// <summary>
        /// Returns the Y value of the vector. 
        /// </summary>
        /// <remarks></remarks>
        public double Y
        {
            get { return _Y; }
            set { _Y = value; }
        }

        /// <summary>
        /// Returns the length of the vector. 
        /// </summary>
        /// <remarks></remarks>
        public double Length
        {
            // e.g. (3, 4) has length 5.
            get { return Math.Sqrt(Math.Pow(X, 2) + Math.Pow(Y, 2)); }
        }

        #endregion

        #region Operator Overloads

        /// <summary>
        /// Operators never modify their operands; they go through the copying methods.
        /// </summary>
        public static EVector operator -(EVector v1, EVector v2)
        {
            return v1.Sub(v2);
        }

        public static EVector operator +(EVector v1, EVector v2)
        {
            return v1.Add(v2);
        }

        /// <summary>
        /// Component-wise product, not a dot or cross product: (2, 3) * (4, 5) = (8, 15).
        /// </summary>
        public static EVector operator *(EVector v1, EVector v2)
        {
            return v1.Rescale(v2.X, v2.Y);
        }

        public static EVector operator *(EVector v1, double scale)
        {
            return v1.Rescale(scale, scale);
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Create a new instance of the EVector class with both X and Y values in the vector defined. 
        /// </summary>
        /// <param name="x">The initial value of the X portion of the vector. </param>
        /// <param name="y">The initial value of the Y portion of the vector. </param>
        /// <remarks></remarks>
        public EVector(double x, double y)
        {
            _X = x;
            _Y = y;
        }


        /// <summary>
        /// Create a new instance of the EVector class with both X and Y values in the vector defaulted to zero. 
        /// </summary>
        /// <remarks></remarks>

        public EVector()
        {
            _X = 0;
            _Y = 0;
        }
        #endregion

        #region Vector functions

        /// <summary>
        /// Rescales this vector to either change the X or Y components of the vector. This version operates on this instance of the class instead of a copied instance. 
        /// </summary>
        /// <param name="xval">The value to rescale the X component of the vector. </param>
        /// <param name="yval">The value to rescale the Y component of the vector. </param>
        /// <returns>This instance of the rescaled EVector class. </returns>
        /// <remarks></remarks>
        public EVector _Rescale(double xval, double yval)
        {

            // Computes into a copy and writes it back, so Rescale stays the single implementation.
            EVector v = Rescale(xval, yval);
            X = v.X;
            Y = v.Y;
            return this;
        }


        /// <summary>
        /// Rescales this vector to either change the X or Y components of the vector. 
        /// </summary>
        /// <param name="xval">The value to rescale the X component of the vector. </param>
        /// <param name="yval">The value to rescale the Y component of the vector. </param>
        /// <returns>A copy of this instance of the rescaled EVector class. </returns>
        /// <remarks></remarks>
        public EVector Rescale(double xval, double yval)
        {
            EVector ret = new EVector(X, Y);
            ret.X *= xval;
            ret.Y *= yval;
            return ret;
        }

        /// <summary>
        /// Signed angle from this vector to v, in degrees.
        /// </summary>
        public double AngleBetween(EVector v)
        {
            return AngleBetween(this, v);
        }

        /// <summary>
        /// Calculates the angle between a pair of vectors. 
        /// </summary>
        /// <param name="v1">The source vector. </param>
        /// <param name="v2">The target vector </param>
        /// <returns>A double value of the angle in degrees</returns>
        /// <remarks></remarks>
        public static double AngleBetween(EVector v1, EVector v2)
        {
            //angle from a to b (b=this)
            //a.b = |a||b|cos O
            //O = acos( (a.b)/(|a||b|)
            //v1 = source = a
            //v2 = target (this) = b
            double ret = Angles.ToDegrees(Math.Acos((v1.X * v2.X + v1.Y * v2.Y) / (v1.Length * v2.Length)));
            // The sign comes from the cross product, so results span -180..180: from (1, 0) to (0,
            // 1) gives +90, and to (0, -1) gives -90.
            if (CrossProduct(v1, v2) < 0)
                ret *= -1;
            // Any NaN from the acos step is reported as 0, e.g. a zero-length vector gives 0/0.
            if (double.IsNaN(ret))
                ret = 0;

            return ret;
        }

        /// <summary>
        /// Adds a pair of vectors together 
        /// </summary>
        /// <param name="v1">Vector 1</param>
        /// <param name="v2">Vector 2</param>
        /// <returns>A new instance of an EVector that is the sum of vector 1 and vector 2</returns>
        /// <remarks></remarks>
        public static EVector Add(EVector v1, EVector v2)
        {
            return new EVector(v1.X + v2.X, v1.Y + v2.Y);
        }

        /// <summary>
        /// Adds this EVector to the specified vector. 
        /// </summary>
        /// <param name="v">The vector to add to. </param>
        /// <returns>A copy of this EVector to the specified vector</returns>
        /// <remarks></remarks>
        public virtual EVector Add(EVector v)
        {
            return Add(this, v);
        }

        /// <summary>
        /// Adds this EVector to the specified vector. 
        /// </summary>
        /// <param name="v">The vector to add to. </param>
        /// <returns>This instance of the EVector to the specified vector</returns>
        public virtual EVector _Add(EVector v)
        {
            EVector ret = Add(this, v);
            X = ret.X;
            Y = ret.Y;
            return this;
        }

        /// <summary>
        /// Subtracts a pair of vectors together 
        /// </summary>
        /// <param name="v1">Vector 1</param>
        /// <param name="v2">Vector 2</param>
        /// <returns>A new instance of an EVector that is the difference of vector 1 and vector 2</returns>
        /// <remarks></remarks>
        public static EVector Sub(EVector v1, EVector v2)
        {
            return new EVector(v1.X - v2.X, v1.Y - v2.Y);
        }

        /// <summary>
        /// Subtracts this EVector and the specified vector. 
        /// </summary>
        /// <param name="v">The vector to subtract. </param>
        /// <returns>A copy of this EVector as represented by the specified vector operation</returns>
        /// <remarks></remarks>
        public virtual EVector Sub(EVector v)
        {
            return Sub(this, v);
        }

        /// <summary>
        /// Subtracts this EVector and the specified vector. 
        /// </summary>
        /// <param name="v">The vector to subtract. </param>
        /// <returns>This instance of the EVector as represented by the specified vector operation</returns>
        /// <remarks></remarks>
        public virtual EVector _Sub(EVector v)
        {
            // Goes through the virtual Sub(v), so an override of Sub also changes _Sub. _Add calls
            // the static Add instead.
            EVector ret = this.Sub(v);
            X = ret.X;
            Y = ret.Y;
            return this;
        }

        /// <summary>
        /// Calculates the cross product of two vectors. 
        /// </summary>
        /// <param name="v1">Vector 1</param>
        /// <param name="v2">Vector 2</param>
        /// <returns>A double value of the cross product.</returns>
        /// <remarks></remarks>
        public static double CrossProduct(EVector v1, EVector v2)
        {

            double x0 = v1.X;
            double y0 = v1.Y;
            double x1 = v2.X;
            double y1 = v2.Y;

            // Z part of the 3D cross product: (1, 0) x (0, 1) = 1. It is 0 for parallel vectors
            // and negative when v2 turns clockwise from v1.
            return (x0 * y1) - (y0 * x1);
        }

        /// <summary>
        /// Rotates this EVector around the origin by the angle provided. 
        /// </summary>
        /// <param name="angle">The amount to rotate the vector in degrees.</param>
        /// <returns>A copy of this EVector as represented by the result of the rotation operation</returns>
        /// <remarks></remarks>
        public virtual EVector Rotate(double angle)
        {
            // Rotates around (0, 0).
            return Rotate(angle, new EVector());
        }

        /// <summary>
        /// Rotates this EVector around the specified origin by the angle provided. 
        /// </summary>
        /// <param name="angle">The amount to rotate the vector in degrees.</param>
        /// <param name="origin">The origin of the point to rotate around</param>
        /// <returns>A copy of this EVector as represented by the result of the rotation operation</returns>
        /// <remarks></remarks>
        public virtual EVector Rotate(double angle, EVector origin)
        {
            // Degrees; a positive angle turns (1, 0) toward (0, 1).
            double rad = Angles.ToRadians(angle);
            EVector ret = new EVector(X, Y);
            ret.X -= origin.X;
            ret.Y -= origin.Y;
            //X*Cos o − Y*Sin o y=Y*Cos o + X*Sin o
            {
                // Keep the translated X: ret.X is overwritten on the next line, but the Y formula
                // still needs the old value.
                double x = ret.X;
                // e.g. (1, 0) rotated by 90 gives about (0, 1); cos(PI/2) is not exactly 0 in
                // double, so tiny residues remain.
                ret.X = (Math.Cos(rad) * x + -Math.Sin(rad) * ret.Y + origin.X);
                ret.Y = (Math.Sin(rad) * x + Math.Cos(rad) * ret.Y + origin.Y);
            }

            return ret;
        }


        /// <summary>
        /// Rotates this EVector around the origin by the angle provided. 
        /// </summary>
        /// <param name="angle">The amount to rotate the vector in degrees.</param>
        /// <returns>This instance of the EVector as represented by the result of the rotation operation</returns>
        /// <remarks></remarks>
        public virtual EVector _Rotate(double angle)
        {
            return _Rotate(angle, new EVector());
        }

        /// <summary>
        /// Rotates this EVector around the specified origin by the angle provided. 
        /// </summary>
        /// <param name="angle">The amount to rotate the vector in degrees.</param>
        /// <param name="origin">The origin of the point to rotate around</param>
        /// <returns>This instance of the EVector as represented by the result of the rotation operation</returns>
        /// <remarks></remarks>
        public virtual EVector _Rotate(double angle, EVector origin)
        {
            // Goes through the virtual Rotate, so an override of Rotate also changes _Rotate.
            EVector result = Rotate(angle, origin);
            X = result.X;
            Y = result.Y;
            return this;

        }

        #endregion

        /// <summary>
        /// A property, yet it returns a new independent vector on every read.
        /// </summary>
        public EVector Clone
        {
            get { return new EVector(_X, _Y); }
        }

        public override string ToString()
        {
            // Format is "X/Y", e.g. "3/4".
            return X + "/" + Y;
        }
    }
}
