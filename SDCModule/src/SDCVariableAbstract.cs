/*
 * Abstract base that keeps a variable's engine handle, set once by the constructor and handed back
 * unchanged by GetItem; GetVariableType just returns CurrentType.
 */
using System;
using SDCModule.SDCDrawClass;

namespace SDCModule
{
    /// <summary>
    /// A variable as its editors see it.
    /// </summary>
    public abstract class SDCVariableAbstract
    {
        protected IntPtr hCVar;

        protected SDCVariableAbstract(IntPtr hCVar)
        {
            this.hCVar = hCVar;
        }

        public IntPtr GetItem()
        {
            return hCVar;
        }

        public string Label { get; protected set; }

        public variableType CurrentType { get; protected set; }

        public VariableEditControlType EditControlType { get; protected set; }

        public variableType GetVariableType()
        {
            return CurrentType;
        }

        /// <summary>
        /// Subclasses fill Label, CurrentType and EditControlType here, since the base constructor
        /// leaves them at their defaults.
        /// </summary>
        public abstract RETURNCODE InitialVariable();
    }
}
