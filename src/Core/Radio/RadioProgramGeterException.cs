/*
 * Exception the program readers throw for a missing setting or a wrapped network or parse failure.
 * It derives from CheckedException, and every constructor forwards to the matching base
 * constructor.
 */
using System;

namespace DorteRa.Core.Radio
{
    public class RadioProgramGeterException : CheckedException
    {
        public RadioProgramGeterException()
        {
        }

        public RadioProgramGeterException(Exception err)
            : base(err)
        {
        }

        public RadioProgramGeterException(string mess)
            : base(mess)
        {
        }

        public RadioProgramGeterException(string mess, Exception err)
            : base(mess, err)
        {
        }
    }
}
