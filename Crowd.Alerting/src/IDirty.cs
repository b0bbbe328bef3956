/*
 * Declares a read-write dirty flag and a parameterless void delegate type.
 */
using System;

namespace Crowd.Alerting
{
    public interface IDirty
    {
        bool IsDirty {
            get;set;
        }
    }
}

public delegate void VoidEventHandler();
