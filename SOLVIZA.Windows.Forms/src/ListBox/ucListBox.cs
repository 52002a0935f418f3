/*
 * Caches pre-rendered frames of list items and paints the visible part of the list from them. Each
 * frame holds ItemCountInFrame consecutive items and is keyed by the index of its first item. A
 * draw paints the slice of one frame and, when the view runs past that frame, the start of the
 * next one. BufferedFrames fetches rows through the GetData delegate and builds frames
 * synchronously during Scroll, while OnDraw only paints frames that are already cached.
 * AsyncBufferedFrames never builds a frame while drawing: a missing frame during Scroll starts one
 * thread-pool fetch, shows a waiting animation and nudges the scroller, and the completion
 * callback caches the frame and invalidates the list box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

using XmasCE.OS;

namespace SOLVIZA.Windows.Forms.ListBox {
    /// <summary>
    /// Draws frames and supports scrolling.
    /// </summary>
    internal class BufferedFrames : IDisposable {
        #region Fields

        public ucListBox ListBox { get; private set; }

        /// <summary>
        /// Upper bound on cached frames; AddFrameInQueue evicts one frame before adding a new one
        /// when the count has reached this value.
        /// </summary>
        internal int FramesCapacity { get; set; }

        /// <summary>
        /// Helper method.
        /// </summary>
        protected ucListBox.DrawItemHandler DrawItem = null;

        /// <summary>
        /// Helper methods.
        /// </summary>
        protected ucListBox.GetDataHandler GetData = null;

        /// <summary>
        /// Cache of built frames keyed by OffsetTotalItemIndex, the item index of each frame's
        /// first item; every entry is disposed when it is removed.
        /// </summary>
        protected Dictionary<int, Frame> Frames { get; private set; }

        /// <summary>
        /// Read from the list box on each use, so frame keys are always multiples of this count.
        /// </summary>
        public int FrameCount { get { return ListBox.ItemCountInFrame; } }

        private bool disposed = false;

        #endregion Fields

        #region Constructor

        public BufferedFrames(ucListBox listBox, ucListBox.GetDataHandler getData, ucListBox.DrawItemHandler drawItem, int framesCapacity) {
            ListBox = listBox;
            GetData = getData;
            DrawItem = drawItem;
            FramesCapacity = framesCapacity;

            Frames = new Dictionary<int, Frame>(framesCapacity);
        }

        #endregion Constructor

        #region Common

        /// <summary>
        /// Clear all frames.
        /// </summary>
        public void Clear() {
            // Each cached frame is disposed before the dictionary is emptied, so no frame is
            // dropped without being disposed.
            foreach (Frame f in Frames.Values) {
                if (f != null) {
                    f.Dispose();
                }
            }
            Frames.Clear();
        }

        /// <summary>
        /// Rounds an item index down to the first item of its frame by integer division; with
        /// FrameCount 10, index 23 gives 23 / 10 * 10 = 20. A FrameCount of zero throws here.
        /// </summary>
        protected int GetFrameOffsetTotalIndex(int index) {
            return index / FrameCount * FrameCount;
        }

        /// <summary>
        /// Create the frame of a position out of queue.
        /// </summary>
        /// <param name="frameOffsetIdx">总索引</param>
        protected Frame CreateFrame(int frameOffsetIdx) {
            // Asks GetData for up to FrameCount items starting at the frame's first index; a
            // missing delegate, a null list or an empty list yields null, and nothing is cached.
            var list = GetData != null ? GetData.Invoke(frameOffsetIdx, FrameCount) : null;
            if (list != null && list.Count > 0) {
                return new Frame(ListBox, frameOffsetIdx, list, DrawItem);
            }
            return null;
        }

        protected void AddFrameInQueue(Frame newFrame) {
            if (newFrame != null) {
                // When the cache is full, evicts the frame whose key is farthest from the new
                // frame's key; with keys 0, 10 and 20, capacity 3 and a new frame at 30, the
                // distances are 30, 20 and 10, so frame 0 is disposed.
                if (Frames.Count >= FramesCapacity) {
                    int rmvKey = 0, rmvDiff = 0;
                    // Remove the frame of a position out of queue.
                    foreach (int index in Frames.Keys) {
                        if (Math.Abs(newFrame.OffsetTotalItemIndex - index) > rmvDiff) {
                            rmvDiff = Math.Abs(newFrame.OffsetTotalItemIndex - index);
                            rmvKey = index;
                        }
                    }
                    var f = Frames[rmvKey];
                    Frames.Remove(rmvKey);
                    if (f != null)
                        f.Dispose();
                }
                // Indexer assignment replaces any entry already stored under this key instead of
                // throwing.
                Frames[newFrame.OffsetTotalItemIndex] = newFrame;
            }
        }

        /// <summary>
        /// Finds the frame containing the item index and builds and caches it through CreateFrame
        /// only when isCreate is true; otherwise a cache miss returns null.
        /// </summary>
        protected Frame GetFrame(int index, bool isCreate) {
            var total = GetFrameOffsetTotalIndex(index);
            if (Frames.ContainsKey(total)) {
                return Frames[total];
            } else {
                Frame newFrame = null;
                //Draw the new frame but no dispatch.
                if (isCreate) {
                    newFrame = CreateFrame(total);
                    AddFrameInQueue(newFrame);
                }
                return newFrame;
            }
        }

        /// <summary>
        /// Converts a pixel position to an item index and returns the cached frame holding it
        /// without building one; with ItemHeight 40, position 130 gives index 3.
        /// </summary>
        public Frame GetFrame(int totalPos, out int totalIndex) {
            totalIndex = totalPos / ListBox.ItemHeight;
            return GetFrame(totalIndex, false);
        }
        #endregion

        #region Draw, Scroll
        /// <summary>
        /// Scroll a list.
        /// </summary>
        /// <returns>Scroll successfully?</returns>
        /// <remarks>
        /// Not include single item.
        /// </remarks>
        public virtual bool Scroll(Graphics graphics, int curScrollPos, int newScrollPos) {
            return Draw(graphics, 0, curScrollPos, newScrollPos, true);
        }

        /// <summary>
        /// Drops and disposes the cached frame holding the item at curScrollPos, so a later draw
        /// that builds frames fetches it again through GetData.
        /// </summary>
        public void Update(int curScrollPos) {
            var idx = curScrollPos / ListBox.ItemHeight;
            var frame = GetFrame(idx, false);
            if (frame != null) { Frames.Remove(frame.OffsetTotalItemIndex); frame.Dispose(); } // redraw
        }

        /// <summary>
        /// Update dispatch frames.
        /// </summary>
        public  virtual bool OnDraw(Graphics graphics, int y, int curScrollPos, int newScrollPos) {
            return Draw(graphics, y, curScrollPos, newScrollPos, false);
        }

        /// <summary>
        /// Copies the part of the frame's buffer from the scroll position to the frame's end,
        /// placed at y. With StartTotalPos 400, EndTotalPos 800 and newScrollPos 520, the source
        /// rectangle starts 120 pixels into the buffer and is 280 pixels tall. Returns false when
        /// the frame is missing, which with isCreate false means it is not cached.
        /// </summary>
        private bool Draw(Graphics graphics, int y, int curScrollPos, int newScrollPos, bool isCreate) {
            int index = newScrollPos / ListBox.ItemHeight;
            var frame = GetFrame(index, isCreate);
            if (frame == null) return false;
            int curdiff = newScrollPos - frame.StartTotalPos;
            int enddiff = frame.EndTotalPos - newScrollPos;
            graphics.DrawImage(frame.Buffer, 0, y, new Rectangle(0, curdiff, ListBox.FrameSize.Width, enddiff), GraphicsUnit.Pixel);

            // 需要绘制本帧的下一帧
            if (frame.EndTotalPos < ListBox.FramesEndPos && enddiff < ListBox.Height) {
                var nextFrame = GetFrame(frame.OffsetTotalItemIndex + FrameCount, isCreate);
                if (nextFrame != null) {
                    graphics.DrawImage(nextFrame.Buffer, 0, enddiff);
                }
            }
            return true;
        }
        #endregion Draw, Scroll

        #region Destroy
        /// <summary>
        /// The finalizer passes false, so cached frames and delegates are left alone and only the
        /// disposed flag is set.
        /// </summary>
        ~BufferedFrames() {
            Dispose(false);
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing) {
            // A repeated call returns at once, so frames are disposed only once.
            if (disposed) return;
            if (disposing) {
                // Free other state (managed objects).
                foreach (Frame f in Frames.Values) {
                    if (f != null) {
                        f.Dispose();
                    }
                }
                Frames.Clear();
                ListBox = null;
                GetData = null;
                DrawItem = null;
            }
            disposed = true;
        }
        #endregion Destroy
    }

    internal class AsyncBufferedFrames : BufferedFrames {

        /// <summary>
        /// Carries one fetch request to the pool thread: the current and target item indexes, the
        /// item count, both scroll positions, and the List that GetDataProc fills.
        /// </summary>
        private class AsynCreator {
            public int CurIndex;
            public int NewIndex;
            public int Count;
            public int CurScollPos;
            public int NewScrollPos;
            public List<object> List;
            public AsynCreator(int curIndex, int newIndex, int count, int curScrollPos, int newScrollPos) {
                CurIndex = curIndex;
                NewIndex = newIndex;
                Count = count;
                CurScollPos = curScrollPos;
                NewScrollPos = newScrollPos;
            }
            static public AsynCreator Entity = new AsynCreator(0, 0, 0, 0, 0);
        }

        #region Fields
        private ucAnimation WaittingAnimator {
            get { return _WaittingAnimator; }
            set { _WaittingAnimator = value; }
        }

        /// <summary>
        /// True while a fetch is in flight; Draw starts a new fetch only when this is false, and
        /// GetDataCompleted clears it.
        /// </summary>
        private bool IsLoading {
            get { return _IsLoading; }
            set { _IsLoading = value; }
        }

        private ucAnimation _WaittingAnimator = null;
        private bool _IsLoading = false;
        private Action<AsynCreator> GetDataCompletedHandle = null; 
        #endregion Fields

        /// <summary>
        /// The waiting animation is a square one item height on each side, starts hidden, and is a
        /// child of the list box so ShowWaittingImage can place it in list box coordinates.
        /// </summary>
        public AsyncBufferedFrames(ucListBox listBox, ucListBox.GetDataHandler getData, ucListBox.DrawItemHandler drawItem, int framesCapacity)
            : base(listBox, getData, drawItem, framesCapacity) {
            WaittingAnimator = new ucAnimation();
            WaittingAnimator.Size = new Size(ListBox.ItemHeight, ListBox.ItemHeight);
            WaittingAnimator.Visible = false;
            WaittingAnimator.Parent = listBox;
        }

        /// <summary>
        /// Exceptions while disposing the animation are swallowed; the finally block still runs the
        /// base cleanup of frames and delegates.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                if (disposing) {
                    // Free other state (managed objects)
                    if (WaittingAnimator != null) {
                        WaittingAnimator.Dispose();
                        WaittingAnimator = null;
                    }
                }
            } catch { } finally {
                base.Dispose(disposing);
            }
        }
        #region Override Base
        /// <summary>
        /// Scroll a list.
        /// </summary>
        /// <returns>Scroll successfully?</returns>
        /// <remarks>
        /// Not include single item.
        /// </remarks>
        public override bool Scroll(Graphics graphics, int curScrollPos, int newScrollPos) {
            // Passes isCreate false, so frames are never built while drawing here; isAsyncLoading
            // true lets a cache miss start a background fetch.
            return Draw(graphics, 0, curScrollPos, newScrollPos, false, true);
        }

        /// <summary>
        /// Update dispatch frames.
        /// </summary>
        public override bool OnDraw(Graphics graphics, int y, int curScrollPos, int newScrollPos) {
            // Paints only cached frames and never starts a fetch.
            return Draw(graphics, y, curScrollPos, newScrollPos, false, false);
        }
        #endregion Override Base

        private bool Draw(Graphics graphics, int y, int curScrollPos, int newScrollPos, bool isCreate, bool isAsyncLoading) {
            int index = newScrollPos / ListBox.ItemHeight;
            var frame = GetFrame(index, isCreate);
            if (frame == null) {
                if (isAsyncLoading) {
                    Frame bFrame = null;
                    // With no fetch running, the target fetch is queued and the frame at the
                    // current position is drawn instead. That frame's start, or 0 if it is not
                    // cached, is recorded as the fallback position that GetDataCompleted restores
                    // when the fetch returns nothing. The scroller is then set one item height
                    // above that position.
                    if (!IsLoading) {
                        IsLoading = true;
                        // load current
                        var curIdx = curScrollPos / ListBox.ItemHeight;
                        bFrame = GetFrame(curIdx, isCreate);
                        if (bFrame != null) curScrollPos = bFrame.StartTotalPos; else curScrollPos = 0;
                        AsyncreateFrame(curIdx, index, curScrollPos, newScrollPos);
                        curScrollPos -= ListBox.ItemHeight;
                        ListBox.Scroller.Pos = curScrollPos;
                    } else {
                        // While a fetch is running, the cached frame holding the item just below
                        // the current position is drawn; with ItemHeight 40 and curScrollPos 130,
                        // bIdx is 170 / 40 = 4.
                        var bIdx = (curScrollPos + ListBox.ItemHeight) / ListBox.ItemHeight;
                        bFrame = GetFrame(bIdx, isCreate);
                    }
                    if (bFrame != null) {
                        DrawSingleFrame(graphics, y, curScrollPos, bFrame);
                    }
                }
                return false;
            }

            int showEndPos = DrawSingleFrame(graphics, y, newScrollPos, frame);

            // 需要绘制本帧的下一帧
            if (frame.EndTotalPos < ListBox.FramesEndPos && showEndPos < ListBox.Height) {
                var nextFrameIdx = frame.OffsetTotalItemIndex + FrameCount;
                var nextFrame = GetFrame(nextFrameIdx, isCreate);
                if (nextFrame != null) {
                    // Unlike the base class, the next frame is clipped to the height still free
                    // below showEndPos.
                    graphics.DrawImage(nextFrame.Buffer, 0, showEndPos, new Rectangle(0, 0, ListBox.FrameSize.Width, ListBox.Height - showEndPos), GraphicsUnit.Pixel);
                } else if (isAsyncLoading) {
                    // With no fetch running, a missing next frame starts one. Its fallback
                    // position is EndTotalPos minus the control height, the lowest position that
                    // still shows only this frame. The scroller then moves one item down, and the
                    // current frame is redrawn at that position.
                    if (!IsLoading) {
                        IsLoading = true;
                        AsyncreateFrame(index, nextFrameIdx, frame.EndTotalPos - ListBox.Height, newScrollPos);
                        newScrollPos += ListBox.ItemHeight;
                        ListBox.Scroller.Pos = newScrollPos;
                    }
                    DrawSingleFrame(graphics, y, newScrollPos, frame);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Draws the slice of the frame from scrollPos to the frame's end at y and returns that
        /// slice's height, which is where the next frame starts.
        /// </summary>
        private int DrawSingleFrame(Graphics graphics, int y, int scrollPos, Frame frame) {
            int curdiff = scrollPos - frame.StartTotalPos;
            int enddiff = frame.EndTotalPos - scrollPos;
            graphics.DrawImage(frame.Buffer, 0, y, new Rectangle(0, curdiff, ListBox.FrameSize.Width, enddiff), GraphicsUnit.Pixel);
            return enddiff;
        }

        /// <summary>
        /// Async get data showing waitting image.
        /// </summary>
        /// <param name="bShow">Show or Hide waitting image.</param>
        /// <param name="isBottom">True will showing down. Otherwise showing at up.</param>
        private void ShowWaittingImage(bool bShow, bool isBottom) {
            if (bShow) {
                // Centres the animation horizontally and pins it to the bottom edge or two pixels
                // below the top.
                WaittingAnimator.Location = new Point((ListBox.Width - WaittingAnimator.Width) / 2, 
                    isBottom ? ListBox.Height - WaittingAnimator.Height : 2);
            }
            WaittingAnimator.Visible = bShow;
        }

        private void AsyncreateFrame(int curIndex, int newIndex, int curScrollPos, int newScrollPos) {
            // Callers set IsLoading before calling, so the animation is shown; it sits at the
            // bottom whenever the target index is not above the current one.
            var bShow = IsLoading;
            ShowWaittingImage(bShow, curIndex > newIndex ? false : true);
            AsynCreator dl = new AsynCreator(curIndex, newIndex, FrameCount, curScrollPos, newScrollPos);
            // The completion handler is assigned before queuing so that GetDataProc finds it.
            GetDataCompletedHandle = GetDataCompleted;
            ThreadPool.QueueUserWorkItem(GetDataProc, dl);
        }

        /// <summary>
        /// Introduce parameters and invoke getting data.
        /// </summary>
        private void GetDataProc(Object state) {
            // Runs on a thread-pool thread and fetches from the first item of the target frame.
            // Any exception from GetData becomes a null list, so the completion path still runs
            // and clears IsLoading.
            AsynCreator dl = state as AsynCreator;
            try {
                dl.List = GetData.Invoke(GetFrameOffsetTotalIndex(dl.NewIndex), dl.Count);
            } catch {
                dl.List = null;
            }
            try {
                if (GetDataCompletedHandle != null) GetDataCompletedHandle.Invoke(dl);
            } catch { }
        }

        /// <summary>
        /// The callback action: update UI after data loaded.
        /// </summary>
        private void GetDataCompleted(AsynCreator dl) {
            // Frame building and the control updates are handed to UIHelper.UIThreadSafe with the
            // list box. A null or empty result moves the scroller back to the request's fallback
            // position. In every case the loading flag is cleared, the animation is hidden and the
            // list box is invalidated so the next paint uses the updated cache.
            XmasCE.OS.UIHelper.UIThreadSafe(ListBox, () => {
                Frame newFrame = null;
                if (dl.List != null && dl.List.Count > 0)
                    newFrame = new Frame(ListBox, GetFrameOffsetTotalIndex(dl.NewIndex), dl.List, DrawItem);
                if (newFrame != null) {
                    AddFrameInQueue(newFrame);
                } else {
                    ListBox.Scroller.Pos = dl.CurScollPos;
                }
                IsLoading = false;
                ShowWaittingImage(false, false);
                ListBox.Invalidate();
            });
        }
    }
}
