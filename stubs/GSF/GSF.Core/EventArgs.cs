// Stand-in for GSF.Core (Grid Solutions Framework; no registry serves it): the generic event arguments the PDC
// parts raise and handle.
using System;

namespace GSF
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T argument)
        {
            Argument = argument;
        }

        public T Argument { get; set; }
    }

    public class EventArgs<T1, T2> : EventArgs
    {
        public EventArgs(T1 argument1, T2 argument2)
        {
            Argument1 = argument1;
            Argument2 = argument2;
        }

        public T1 Argument1 { get; set; }

        public T2 Argument2 { get; set; }
    }

    public class EventArgs<T1, T2, T3, T4> : EventArgs
    {
        public EventArgs(T1 argument1, T2 argument2, T3 argument3, T4 argument4)
        {
            Argument1 = argument1;
            Argument2 = argument2;
            Argument3 = argument3;
            Argument4 = argument4;
        }

        public T1 Argument1 { get; set; }

        public T2 Argument2 { get; set; }

        public T3 Argument3 { get; set; }

        public T4 Argument4 { get; set; }
    }
}
