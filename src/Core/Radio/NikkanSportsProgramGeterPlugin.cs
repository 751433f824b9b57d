/*
 * Exposes NikkanSportsProgramGeter as a plugin with a fixed GUID, a display name and a
 * description, and passes a new instance to the DBRadioProgramGeter base.
 */
using System;

namespace DorteRa.Core.Radio
{
    [System.Runtime.InteropServices.Guid("2AC6D900-B6CF-412b-B61E-6F3E5FD6B3C0")]
    [Plugin("日刊スポーツ番組", Description = "日刊スポーツの番組表サービスから番組情報を取得します。")]
    public class NikkanSportsProgramGeterPlugin : DBRadioProgramGeter
    {
        public NikkanSportsProgramGeterPlugin() : base(new NikkanSportsProgramGeter())
        {
        }
    }
}
