/*
 * Puts one drawing surface in front of a System.Drawing Graphics, so chart code paints through the
 * same calls whatever IOutputWriter.CreateGraphics handed it. It offers int and float overloads of
 * the usual GDI+ primitives, rotated text, image blits with source rectangles and ImageAttributes,
 * and transform, clip and state members. Smooth, CurrentObject and CurrentHost carry painting
 * context that the caller sets and the surface keeps. Being IDisposable, it should be disposed
 * once painting ends.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace DravoTec.WebForms.Internal
{
	public interface IGraphicsEx : IDisposable
	{
		/// <summary>
		/// The underlying Graphics can be read and also replaced after the surface is created.
		/// </summary>
		Graphics Graphics{get; set;}
		GraphicsExCaps Caps{get;}

		void DrawLine(Pen pen, int x, int y, int x2, int y2);
		void DrawLine(Pen pen, float x, float y, float x2, float y2);

		void FillRectangle(Brush brush, Rectangle r);
		void FillRectangle(Brush brush, RectangleF r);
		void FillRectangle(Brush brush, int x, int y, int w, int h);
		void FillRectangle(Brush brush, float x, float y, float w, float h);
		void FillRectangles(Brush brush, Rectangle[] r);
		void DrawRectangle(Pen pen, int x, int y, int w, int h);
		void DrawRectangle(Pen pen, float x,float y,float w,float h);
		void DrawRectangle(Pen pen,Rectangle r);
		void DrawRectangle(Pen pen,RectangleF r);

		float GetFontHeight(Font font);
		SizeF MeasureString(string s, Font font);
        void DrawString(string s, Font font, Brush brush, RectangleF r, StringFormat format);
        void DrawString(string s, Font font, Brush brush, float x, float y, StringFormat format);
		void DrawString(string s, Font font, Brush brush, int x, int y, StringFormat format);
        void DrawStringAngle(string s, Font font, Brush brush, RectangleF rect, StringFormat format, float angle);
        /// <summary>
        /// Unlike the other rectangle overload, this one rotates about an explicit ptCenter rather
        /// than a point the implementation picks.
        /// </summary>
        void DrawStringAngle(string s, Font font, Brush brush, RectangleF rect, StringFormat format, float angle, PointF ptCenter);
        void DrawStringAngle(string s, Font font, Brush brush, PointF p, StringFormat format, float angle);

		void FillPolygon(Brush brush, PointF[] p);
		void DrawPolygon(Pen pen, PointF[] p);
		
		void FillPolygon(Brush brush, Point[] p);
		void DrawPolygon(Pen pen, Point[] p);
		void DrawPolygonBorder(Pen pen, Point[] p);

		void FillEllipse(Brush brush, int x, int y, int w, int h);
		void FillEllipse(Brush brush, float x, float y, float w, float h);
		void DrawEllipse(Pen pen, int x, int y, int w, int h);
		void DrawEllipse(Pen pen, float x, float y, float w, float h);
		void DrawArc(Pen pen,int x,int y,int w,int h,double dStartAngle,double EndAngle);
		void DrawArc(Pen pen,float x,float y,float w,float h,double dStartAngle,double EndAngle);

		void DrawImage(Image image, float x, float y);
		void DrawImage(Image image, int x, int y);
		void DrawImage(Image image, RectangleF r);
        void DrawImage(Image image, float x, float y, RectangleF src);
        void DrawImage(Image image, int x, int y, Rectangle src);
		void DrawImage(Image image, Rectangle rTarget, int x, int y, int w, int h, GraphicsUnit graphicsUnit, ImageAttributes imgAttr);
        void DrawImage(Image image, RectangleF rTarget, float x, float y, float w, float h, GraphicsUnit graphicsUnit, ImageAttributes imgAttr);

		void DrawPie(Pen pen,Rectangle r,double dStartAngle,double dSweepAngle);
		void FillPie(Brush brush,Rectangle r,double dStartAngle,double dSweepAngle);

		void FillPath(Brush brush, GraphicsPath path);
		void DrawPath(Pen pen,GraphicsPath path);

		void DrawCurve(Pen pen,Point[] pt,int nStart,int nCount,float f);

		/// <summary>
		/// The origin is given in whole int coordinates, unlike the float overloads of the
		/// translate call below.
		/// </summary>
		void SetOrigin(int x, int y);
		void RenderToolBarCommand(int commandId, IUIObject uiObject, Rectangle bounds);
		SmoothFlags Smooth{get; set;}
		object CurrentObject{get; set;}
		/// <summary>
		/// CurrentObject is untyped, and CurrentHost's BuildUIObject is the member that maps such
		/// an object to an IUIObject.
		/// </summary>
		IPaintDCHost CurrentHost{get; set;}
		Region Clip{get; set;}
		/// <summary>
		/// Each transform call takes a MatrixOrder, so the caller chooses whether the new operation
		/// is prepended or appended to the current Transform.
		/// </summary>
		void MultiplyTransform(Matrix matrix, MatrixOrder matrixOrder);
		void RotateTransform(float angle, MatrixOrder matrixOrder);
		void ScaleTransform(float sx, float sy, MatrixOrder matrixOrder);
		void TranslateTransform(float dx, float dy, MatrixOrder matrixOrder);
		Matrix Transform{get; set;}
		/// <summary>
		/// As with Graphics.Save, the returned GraphicsState token is handed back to Restore to
		/// undo transform and clip changes made in between.
		/// </summary>
		GraphicsState Save();
		void Restore(GraphicsState state);
	}
}
