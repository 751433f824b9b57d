using System;
using System.Runtime.InteropServices;

namespace DorteRa.Core.Radio
{
    [Plugin("Mufiオンエア曲", Description="Mufiサービスからオンエア曲情報を取得します。")]
    [Guid("304B06C6-6310-4907-AA83-31A48A4E1BBF")]
    public class BeldevelMusicProgramGeterPlugin : DBRadioProgramGeter
    {
        /// <summary>
        /// Supplies the Beldevel fetcher as the wrapped source. The Guid attribute on this class fixes
        /// the cache file name.
        /// </summary>
        public BeldevelMusicProgramGeterPlugin()
            : base(new BeldevelMusicProgramGeter())
        {

        }
    }
}
