/*
 * Wraps one Instrument and exposes its identifying and bookkeeping values as read-only properties.
 * These read straight from the instrument on every access, so nothing is cached, and replacing
 * Instrument changes every value at once.
 */
using SOLVIZA.Documenting.Common;
using System;
using SOLVIZA.Documenting.Search;
using SOLVIZA.Documenting.Instruments;

namespace SOLVIZA.Documenting
{
    public class TTask
    {
        #region Private Field

        private Instrument _instrument;

        #endregion

        #region Property

        /// <summary>
        /// Every property except Instrument dereferences it, so reading any of them while
        /// Instrument is null throws NullReferenceException.
        /// </summary>
        public Guid ID
        {
            get { return Instrument.ID; }
        }

        public string Name
        {
            get { return Instrument.Name; }
        }

        public string SN
        {
            get { return Instrument.SN; }
        }

        public string Note
        {
            get { return Instrument.Note; }
        }

        public string Owner
        {
            get { return Instrument.Owner; }
        }

        public string Location
        {
            get { return Instrument.Location; }
        }

        public CreationFlag CreationFlag
        {
            get { return Instrument.CreationFlag; }
        }

        /// <summary>
        /// Comes from the instrument's abstract InstrumentCategory, so the concrete instrument
        /// subtype decides the value.
        /// </summary>
        public InstrumentCategory Category
        {
            get { return Instrument.InstrumentCategory; }
        }

        public DateTime CreateTime
        {
            get { return Instrument.CreateTime; }
        }

        public DateTime UpdateTime
        {
            get { return Instrument.UpdateTime; }
        }

        public int ResultCount
        {
            get { return Instrument.ResultCount; }
        }

        public Guid GroupID
        {
            get { return Instrument.GroupID; }
        }

        /// <summary>
        /// Returns the instrument's own key object, so changes made through it affect the
        /// instrument.
        /// </summary>
        public TaskFuzzySearchKey SearchKey
        {
            get { return Instrument.SearchKey; }
        }

        public Instrument Instrument
        {
            get { return _instrument; }
            set { _instrument = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The instrument is stored without a null check.
        /// </summary>
        public TTask(Instrument instrument)
        {
            this.Instrument = instrument;
        }

        #endregion
    }
}
