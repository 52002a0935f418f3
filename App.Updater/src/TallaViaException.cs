/*
 * An exception that carries an integer code beside its message. The code stays 0 when the
 * message-only constructor is used, and the public setter can change it later.
 */
using System;

namespace App.Updater
{
    class TallaViaException:Exception
    {
        private int exceptionCode = 0;

        public int ExceptionCode
        {
            get { return exceptionCode; }
            set { exceptionCode = value; }
        }

        public TallaViaException(string message)
            :base(message)
        { }
        public TallaViaException(int code, string message)
            :base(message)
        {
            this.exceptionCode = code;
        }
    }
}
