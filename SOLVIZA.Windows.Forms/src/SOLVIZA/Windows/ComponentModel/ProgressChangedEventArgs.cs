/*
 * Carries a progress percentage and an arbitrary user state object for progress-change handlers;
 * both are fixed at construction and exposed read-only.
 */
using System;

namespace SOLVIZA.Windows.ComponentModel
{
    public class ProgressChangedEventArgs : EventArgs
    {
        private readonly int mProgressPercent;
        private readonly object mUserState;


        public ProgressChangedEventArgs(int aProgressPercent, Object aUserState)
        {
            mProgressPercent = aProgressPercent;
            mUserState = aUserState;
        }

        public int ProgressPercentage
        {
            get { return mProgressPercent; }
        }
        public Object UserState
        {
            get { return mUserState; }
        }
    }
}
