/*
 * Owner-drawn list box whose items can be dragged to another list of the same kind. A left press
 * on an item marks it as a drag candidate. Moving past the system drag size removes the item and
 * shows a bitmap of it as the drag image, then runs a Copy drag-drop carrying this list and the
 * item. A list that receives the drop sets the shared static DropCompleted flag; if the flag is
 * still false when DoDragDrop returns, the item is put back. Items are measured to the client
 * width, with the font shrunk until the height is at most 255. They are drawn as rounded boxes
 * whose text may use ^ and ~ to mark superscript and subscript pieces.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Evsanor.IIEditor.Framework.Attribute;
using Evsanor.IIEditor.Framework.DataDictionary;
using Evsanor.IIEditor.Framework.Controls;
using Evsanor.IIEditor.Framework.Utility;
namespace Evsanor.IIEditor.Components {
    #region DragDropList class

    [SerializablePropertiesAttribute("Font,Dock,ListItems,Size,Location")]
    public class DragDropList:ListBox {

        /// <summary>
        /// Turns on dropping and variable-height owner drawing, sets a 12-point Tahoma default
        /// font, and hands the base Items collection to the ListItems wrapper that the designer
        /// serializes.
        /// </summary>
        public DragDropList() {
            AllowDrop = true;

            this.IntegralHeight = true;
            // OwnerDrawVariable makes the base list call OnMeasureItem for each item, so every
            // item can have its own height.
            this.DrawMode = DrawMode.OwnerDrawVariable;
            this.Font = new Font("Tahoma",12);
            //Create the items collection for design time support

            mItems = new Items();
            mItems.InnerItems = this.Items;
            //The imagelist also needs an owner
            mImageListDrag.Owner = this;
        }


        
        /// <summary>
        /// Content visibility makes the designer write out the wrapper's items rather than a
        /// reference to the wrapper.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Items ListItems {
            get {
                return mItems;
            }
            set {
                mItems = value;
            }
        }
        

        public ImageListDrag ImageListDrag {
            get {return mImageListDrag;}
        }

       
        public int BoundsWidth {
            get { return mBoundsWidth; }
            set { mBoundsWidth = value; }
        }

        public Color BoundsColor {
            get { return mBoundsColor; }
            set { mBoundsColor = value; }
        }

        /// <summary>
        /// Chooses how MoveItemBack restores an item that no other list took: true inserts it at
        /// its position in ListItems, false at the index it was dragged from.
        /// </summary>
        public bool IsSource {
            get {
                return mIsSource;
            }
            set {
                mIsSource = value;
            }
        }

        /// <summary>
        /// Write-only: each item gets a new font with its own family and style but the size of the
        /// given font.
        /// </summary>
        public Font FontAccomodation {
            set {
                foreach (ListOption item in Items) {
                    item.TextFont = new Font(item.TextFont.FontFamily, value.Size, item.TextFont.Style);
                }
            }
        }

        /// <summary>
        /// The Bottom check rejects a press below the last item, where the index found can still
        /// name an item; mDragIndex is then -1, so OnMouseMove ignores the press.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);
            if(e.Button == MouseButtons.Left) {
                //Save the item currently being dragged. This item is the item where the eventual mousedown occured
                mDragIndex = IndexFromPoint(e.X, e.Y);
                //Make sure we have a valid item
                if(mDragIndex >= 0 && mDragIndex < Items.Count) {
                    //Make sure that we don't drag when we click in an
                    //empty area of the listbox (index > 0 and lower volumn than items)
                    if(GetItemRectangle(mDragIndex).Bottom >= e.Y) {
                        //Save the start point for the drag operation
                        mDragDownPoint = new Point(e.X, e.Y);
                        mDragCandidate = true;
                    } else {
                        mDragIndex = -1;
                        mDragCandidate = false;
                    }
                }
            }
        }

        /// <summary>
        /// Backing delegate for DragStarted, which is raised once per drag with null event args
        /// just before DoDragDrop starts.
        /// </summary>
        private EventHandler DragStartedEvent;
        public event EventHandler DragStarted {
            add {DragStartedEvent += value;}
            remove {DragStartedEvent -= value;
            }
        }
        protected void Fire_DragStarted() {
            if (DragStartedEvent != null)
                DragStartedEvent(this, null);
        }

        /// <summary>
        /// A drag starts only while the left button is held on a candidate and the pointer has
        /// moved farther than SystemInformation.DragSize on either axis. With a 4 by 4 drag size, a
        /// press at (10,20) and a move to (15,20) give 5 &gt; 4 and start it. Exceptions are
        /// swallowed.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            try {
                if(mDragIndex < 0)
                    return;
                //Deal with drag start
                if (e.Button == MouseButtons.Left && mDragCandidate) {
                    if(Math.Abs(mDragDownPoint.X - e.X) > SystemInformation.DragSize.Width ||
                        Math.Abs(mDragDownPoint.Y - e.Y) > SystemInformation.DragSize.Height) {
                        initalizeDrag();
                    }
                }
            } catch(System.Exception ex) { }
        }

        /// <summary>
        /// Order matters: the bitmap is made from the item before it is removed, and the hot spot
        /// is the press point relative to the item's top, so the image keeps its offset from the
        /// pointer. A press at Y 50 in an item whose top is 40 gives hot spot Y 10. The item is
        /// removed before DoDragDrop, which blocks until the drop ends. DropCompleted is cleared
        /// first because it is static and shared by every list, and it is read afterwards to decide
        /// on MoveItemBack.
        /// </summary>
        private void initalizeDrag() {
            //Get the item currently being dragged
            mDragItem = (ListOption)Items[mDragIndex];
            //Create the ImageList with the drag image
            using(Bitmap b = ItemBitmap(mDragItem, mDragIndex)) {
                //Create the drag image
                mImageListDrag.CreateDragImage(b);
            }
            //Start the drag process
            mImageListDrag.StartDrag(0, mDragDownPoint.X, mDragDownPoint.Y - GetItemRectangle(mDragIndex).Top);
            // The drag image is entered on the desktop window, so the press point is converted
            // from client to screen coordinates before DragEnter.
            IntPtr hdesktop = User32.GetDesktopWindow();


            //Convert the current point to screen coordinates
            POINT mouse = new POINT();
            mouse.x = mDragDownPoint.X;
            mouse.y = mDragDownPoint.Y;
            User32.ClientToScreen(Handle, ref mouse);

            //Lock MyImageList and show the drag image at the current mouse x and y position
            mImageListDrag.DragEnter(hdesktop, mouse.x, mouse.y);

            //Hide the selected item in the listbox
            Items.Remove(mDragItem);
            //Hide the drag image before the update so we don't get flickering
            mImageListDrag.ShowDragImage(false);

            //Refresh the listbox
            Update();
            //Show the drag image
            mImageListDrag.ShowDragImage(true);

            //Get a flag to detect completed drag drop operations by others than ourself
            DropCompleted = false;
            //Fire the DragStarted event
            Fire_DragStarted();
            //Start drag drop operation
            DoDragDrop(new DragDropItem(this, mDragItem), DragDropEffects.Copy);
            //No other control completed the drop
            if(!DropCompleted) {
                //Reinsert the dragged item
                MoveItemBack();
            }
            //Stop the current drag operation
            mImageListDrag.CompleteDrag();
            //And dispose it
            mImageListDrag.Dispose();

        }

        //Define a local datatype to transfer between DragDropListBoxes
        internal class DragDropItem {
            /// <summary>
            /// The receiving list compares Sender with itself, so a drop back onto the source does
            /// not count as completed.
            /// </summary>
            public ListBox Sender;
            public ListOption Item;
            public DragDropItem(ListBox sender, ListOption item) {
                Item = item;
                Sender = sender;
            }
        }

        /// <summary>
        /// Clearing the candidate flag keeps later moves from starting a drag without a fresh
        /// press.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            mDragCandidate = false;
        }
        /// <summary>
        /// Static, so it is shared by all DragDropList instances. The source sets it false before a
        /// drag, another list sets it true in OnDragDrop, and the source reads it after DoDragDrop
        /// returns.
        /// </summary>
        public static Boolean DropCompleted;


        /// <summary>
        /// Default cursors are turned off so the drag image is the pointer feedback, and DoDragMove
        /// is handed this list's handle and the cursor position on every feedback event.
        /// </summary>
        protected override void OnGiveFeedback(GiveFeedbackEventArgs e) {
            e.UseDefaultCursors = false;
            base.OnGiveFeedback(e);
            Point point = Cursor.Position;
            PointToClient(point);
            mImageListDrag.DoDragMove(Handle, point);
        }


        /// <summary>
        /// The index check guards against measuring a request beyond the current items; the width
        /// always comes back as the client width.
        /// </summary>
        protected override void OnMeasureItem(System.Windows.Forms.MeasureItemEventArgs e) {
            base.OnMeasureItem(e);
            if (e.Index < Items.Count) {
                Size size = MeasureItem(Items[e.Index] as ListOption, e.Graphics);
                e.ItemWidth = size.Width;
                e.ItemHeight = size.Height;
            }
        }

        /// <summary>
        /// Measures the given item's bounding rectangle
        /// </summary>
        /// <param name="item">The item to be measured</param>
        /// <param name="gr">The graphics surface to draw the item on</param>
        /// <returns>The measured item constraints.</returns>
        protected Size MeasureItem(ListOption item, Graphics gr) {
            //We assume that textheight is fontheight and we keep a padding of 5 pixels for the text
            int width = ClientSize.Width;
            // These flags match those used for drawing, so measured and drawn text agree on
            // trailing spaces and clipping.
            System.Drawing.StringFormat stringFormat = new System.Drawing.StringFormat();
            stringFormat.FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
            //Measure the text row by row. With standard clientwidth, maintaining the set pitch  and with this programs fixed property:
            // padding
            SizeF textSize = gr.MeasureString(item.Text, item.TextFont, width - 10, stringFormat);
            // One extra font line height is added as vertical padding. Text measured at 40 pixels
            // with a 19-pixel font gives a height of 59.
            int height = (int)(textSize.Height + item.TextFont.Height);
            // Each pass lowers the font by one point and measures again until the height is at
            // most 255. The new font keeps the family but not the style, and it is stored on the
            // item, so the shrink persists for later drawing.
            while (height > 255) {
                float textSizeFromFont = item.TextFont.Size - 1;
                item.TextFont = new Font(item.TextFont.FontFamily, textSizeFromFont);
                textSize = gr.MeasureString(item.Text, item.TextFont, width - 10, stringFormat);
                height = (int)(textSize.Height + item.TextFont.Height);
            }
            return new Size(width, height);
        }
        /// <summary>
        /// Because MeasureItem already shrinks fonts until the height is at most 255, this reports
        /// true only for an item that ends at exactly 255. Reading it can also shrink item fonts.
        /// </summary>
        public Boolean ItemTooLarge {
            get {
                using (Graphics gr = CreateGraphics()) {
                    foreach (ListOption item in Items) {
                        Size size = MeasureItem(item, gr);
                        if (size.Height >= 255)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Only valid indexes are drawn, drawing errors are swallowed, and the base call in finally
        /// always raises the DrawItem event.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e) {
            try {
                if (e.Index > -1 && e.Index < Items.Count) {
                    e.DrawBackground();
                    //Using customized draw functions we get extra control 
                    CustomDrawItem(e.Graphics, (ListOption)Items[e.Index], e.Bounds, e.State);
                }
            } catch (System.Exception ex) { } finally {
                base.OnDrawItem(e);
            }
        }

        /// <summary>
        /// Shared by on-screen drawing and ItemBitmap, so the drag image looks like the item. The
        /// corner radius equals the font height. Text and border use the list's ForeColor when it
        /// differs from WindowText; otherwise the item color is used for text and BoundsColor for
        /// the border.
        /// </summary>
        protected void CustomDrawItem(Graphics gr, ListOption item, Rectangle bounds, DrawItemState state) {
            int radius = item.TextFont.Height;
            ExtendedGraphics egr = new ExtendedGraphics(gr);
            //Fill background
            using (Brush backgroundBrush = new SolidBrush(BackColor)) {
                egr.FillRoundRectangle(backgroundBrush, bounds.Left, bounds.Top, bounds.Width--, bounds.Height--, radius);
            }
            //Draw text
            Brush textBrush = (ForeColor != SystemColors.WindowText) ? new SolidBrush(this.ForeColor) : new SolidBrush(item.ForeColor);
            try {
                // Half the font height minus one, in integer arithmetic: a 19-pixel font gives 8.
                int padding = item.TextFont.Height / 2 - 1;
                Rectangle r = new Rectangle();
                r.X = bounds.Left + 5;
                r.Y = bounds.Top + padding;
                r.Width = bounds.Width - 5;
                r.Height = bounds.Height;

                System.Drawing.StringFormat stringFormat = new System.Drawing.StringFormat();
                stringFormat.FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
                // The ^ marks a superscript piece and ~ a subscript piece; each runs to the next
                // space or to the end, and that space begins the following regular piece. "x^2 +
                // y~1" splits into regular "x", superscript "2", regular " + y" and subscript "1".
                if (item.Text.Contains("^") || item.Text.Contains("~")) {
                    // List of operational symbols
                    char[] operators = new char[] { '^', '~' };
                    int startIndex = 0;
                    // save off the characters until the next symbol
                    // a regular piece before each marked piece, and one after the last
                    string[,] chunks = new string[2 * item.Text.Split(operators).Length, 2];
                    // Counts the filled rows of chunks; each row holds a kind and its text.
                    int chIndex = 0;
                    do {
                        int i = item.Text.IndexOfAny(operators, startIndex);
                        if (i >= 0) {
                            int spaceCheck = item.Text.IndexOf(' ', i);
                            string head = item.Text.Substring(startIndex, i - startIndex);
                            if (spaceCheck < 0) {
                                spaceCheck = item.Text.Length;
                            }
                            string special = item.Text.Substring(i + 1, spaceCheck - (i + 1));
                            chunks[chIndex, 0] = "regular";
                            chunks[chIndex, 1] = head;
                            chIndex++;
                            if (item.Text[i] == '^')
                                chunks[chIndex, 0] = "superscript";
                            else
                                chunks[chIndex, 0] = "subscript";
                            chunks[chIndex, 1] = special;
                            chIndex++;
                            startIndex = spaceCheck;

                        } else {
                            chunks[chIndex, 0] = "regular";
                            chunks[chIndex, 1] = item.Text.Substring(startIndex);
                            chIndex++;
                            startIndex = item.Text.Length;

                        }
                    }
                    while (startIndex < item.Text.Length);
                    // create a font with half size
                    float newSize = item.TextFont.Size / 2;
                    // Superscript and subscript pieces use half the item font's size, in its
                    // family with the default style.
                    Font superSubSize = new Font(item.TextFont.FontFamily, newSize);
                    // start our place at the far left
                    PointF drawPlace = new PointF(r.X, r.Y);
                    // record the 50% line and the max height
                    SizeF tSize = gr.MeasureString(item.Text, item.TextFont);
                    // Subscripts start half the full text's height below the line top, while
                    // superscripts start at the line top. Every piece moves the X position right
                    // by its own measured width.
                    float subLine = drawPlace.Y + tSize.Height / 2;
                    float supLine = drawPlace.Y;
                    // iterate over the various pieces
                    for (int i = 0; i < chIndex; i++) {
                        if (chunks[i, 0] == "regular") {
                            gr.DrawString(chunks[i, 1], item.TextFont, textBrush,
                                drawPlace.X, drawPlace.Y, stringFormat);
                            tSize = gr.MeasureString(chunks[i, 1], item.TextFont);
                            drawPlace.X = drawPlace.X + tSize.Width;
                        } else if (chunks[i, 0] == "subscript") {
                            gr.DrawString(chunks[i, 1], superSubSize, textBrush,
                                drawPlace.X, subLine, stringFormat);
                            tSize = gr.MeasureString(chunks[i, 1], superSubSize);
                            drawPlace.X = drawPlace.X + tSize.Width;
                        } else if (chunks[i, 0] == "superscript") {
                            gr.DrawString(chunks[i, 1], superSubSize, textBrush,
                                drawPlace.X, supLine, stringFormat);
                            tSize = gr.MeasureString(chunks[i, 1], superSubSize);
                            drawPlace.X = drawPlace.X + tSize.Width;
                        }
                    }
                } else
                    gr.DrawString(item.Text, item.TextFont, textBrush, r, stringFormat);

            } finally {
                // The brush is disposed even when drawing throws.
                if (textBrush != null) textBrush.Dispose();
            }
            //Draw border
            using (Pen pen = new Pen((ForeColor != SystemColors.WindowText) ? ForeColor : BoundsColor, BoundsWidth)) {
                egr.DrawRoundRectangle(pen, bounds.Left, bounds.Top, bounds.Width, bounds.Height, radius);
            }
        }

        /// <summary>
        /// Offers Copy, matching the effect the source allows, for an item dragged from a list, and
        /// nothing for other data such as a file from the shell. The selection follows the pointer
        /// only when the hovered index changes, and the drag image is hidden around Update.
        /// IndexFromPoint gives -1 when no item is under the pointer.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent) {
            try {
                drgevent.Effect = drgevent.Data.GetDataPresent(typeof(DragDropItem)) ? DragDropEffects.Copy : DragDropEffects.None;
                Point point = PointToClient(new Point(drgevent.X, drgevent.Y));
                int index = IndexFromPoint(point);

                if (mDropIndex != index) {
                    //to determine whether the cursor goes through the diverent subitems
                    mDropIndex = index;
                    //Hide the dragimage
                    mImageListDrag.ShowDragImage(false);
                    //Select the item under the cursor
                    if (mDropIndex != -1 && mDropIndex < 6500) {
                        SelectedIndex = mDropIndex;
                    }
                    //Update the screen
                    Update();
                    //Show the dragimage again
                    mImageListDrag.ShowDragImage(true);
                }
            } catch (System.Exception ex) {
                string msg = ex.Message;
            }
        }

        /// <summary>
        /// Only flags the drop and does not add the item itself; other data than an item dragged
        /// from a list is ignored. A drop back onto the source leaves DropCompleted false, so the
        /// source reinserts the item. Resetting mDropIndex makes the next drag-over select again.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent) {
            mDropIndex = -1;
            DragDropItem info = drgevent.Data.GetData(typeof(DragDropItem)) as DragDropItem;
            if (info == null)
                return;
            //Determine if the Sender and the Target ListbBox is the same control
            if (info.Sender != this) {
                DropCompleted = true;
            }
            //Make sure to fire an additional drop event
            base.OnDragDrop(drgevent);
        }
        /// <summary>
        /// The bitmap is one pixel taller than the item and has a white fill, with the item drawn
        /// in the selected state. The caller owns it; initalizeDrag disposes it after the drag
        /// image is made.
        /// </summary>
        public Bitmap ItemBitmap(ListOption item, int index) {
            Bitmap b = new Bitmap(ClientSize.Width, GetItemHeight(index) + 1);
            Graphics g = Graphics.FromImage(b);
            g.FillRectangle(Brushes.White, 0, 0, b.Width, b.Height);
            //Draw the item into the bitmap
            CustomDrawItem(g, item, new Rectangle(0, 0, b.Width, b.Height - 1), DrawItemState.Selected);

            return b;
        }
        /// <summary>
        /// For a source list the item goes back to its index in ListItems, and is appended when
        /// that index is -1 or past the current count. If the item sat at index 2 of ListItems and
        /// four items remain, it is inserted at 2. For any other list it goes back to the index it
        /// was dragged from.
        /// </summary>
        private void MoveItemBack() {
            //Only if sourcelist is acceptable to remove items
            if (IsSource) {
                int design_index = ListItems.IndexOf(mDragItem);
                if ((design_index < 0) || (design_index > Items.Count))
                    Items.Add(mDragItem);
                else
                    Items.Insert(design_index, mDragItem);
            } else
                Items.Insert(mDragIndex, mDragItem);
        }

        private ImageListDrag mImageListDrag = new ImageListDrag();
        private Point mDragDownPoint;
        /// <summary>
        /// Stays -1 after a press in an empty area, which makes OnMouseMove return without starting
        /// a drag.
        /// </summary>
        private int mDragIndex;
        private int mDropIndex = -1;
        private int mBoundsWidth = 3;
        private Color mBoundsColor = Color.Black;
        private bool mDragCandidate = false;
        private ListOption mDragItem;
        private bool mIsSource = true;

        private Items mItems;

        /// <summary>
        /// Asks the base list to refresh each item in turn; an empty list does nothing.
        /// </summary>
        public void UpdateControl() {
            if (Items.Count > 0) {
                for (int i = 0; i < Items.Count; i++) {
                    this.RefreshItem(i);
                }
            }
        }
    }
    #endregion
}
