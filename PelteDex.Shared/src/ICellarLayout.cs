/*
 * Contract for a named cellar plan of a given width and height that owns a list of cells and moves
 * or rotates a given cell by a pixel or degree amount.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PelteDex.Shared
{
    public interface ICellarLayout : IDbItem
    {
        String LayoutID { get; set; }
        IList<ICellarCell> Cells { get; set; }
        String Name {get;set;}
        String Description {get;set;}

        Double Width {get;set;}
        Double Height {get;set;}

        /// <summary>
        /// Returns the centre of the given cell within this layout as a single-precision point.
        /// </summary>
        PointF GetCenter(ICellarCell cell);
        void MoveCellUp(ICellarCell cell, Int32 numPixels);
        void MoveCellDown(ICellarCell cell, Int32 numPixels);
        void MoveCellLeft(ICellarCell cell, Int32 numPixels);
        void MoveCellRight(ICellarCell cell, Int32 numPixels);
        void RotateCell(ICellarCell selectedCell, Int32 degrees);

        ICellarLayout Clone();
    }
}
