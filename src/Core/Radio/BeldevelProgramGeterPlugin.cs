/*
 * Exposes BeldevelProgramGeter as a plugin with a fixed GUID, a display name and a description,
 * and hands a new instance to the DBRadioProgramGeter base.
 */
using System;

namespace DorteRa.Core.Radio
{
    [Plugin("Mufi番組", Description = "Mufiサービスから番組情報を取得します。")]
    [System.Runtime.InteropServices.Guid("DD374813-A228-4be7-9D55-892729E9E601")]
    public class BeldevelProgramGeterPlugin : DBRadioProgramGeter
    {
        /// <summary>
        /// Wraps the Beldevel reader in DBRadioProgramGeter.
        /// </summary>
        public BeldevelProgramGeterPlugin() : base(new BeldevelProgramGeter())
        {
        }
    }
}
