/*
 * Holds shared colour values as public static fields. Each field keeps the default Color value
 * until Init assigns it, so Init must run before any of them is read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaNia
{
    public static class GameColors
    {
        public static Color DarkPink;
        public static Color ActiveOption;
        public static Color InactiveOption;
        public static Color StatWray;
        public static Color StatMyth;
        public static Color StatLith;
        public static Color EasyPeasy;
        public static Color BringIt;
        public static Color MaxVolume;
        public static Color MedVolume;
        public static Color MinVolume;
        public static Color DisabledOption;

        /// <summary>
        /// Assigns every field in one pass. Calling it again resets each field to these values,
        /// including any field that other code has changed since.
        /// </summary>
        public static void Init()
        {
            DarkPink = new Color((byte)0X45, (byte)0X00, (byte)0X45, (byte)0X70);
            // ActiveOption has alpha 100 and InactiveOption has alpha 255, so an active option is
            // drawn more translucent than an inactive one.
            ActiveOption = new Color(255, 255, 255, 100);
            InactiveOption = new Color(255, 255, 255, 255);
            StatWray = new Color((byte)0Xba, (byte)0Xce, (byte)0Xf3, (byte)0Xf0);
            StatMyth = new Color((byte)0Xc1, (byte)0Xcc, (byte)0Xfd, (byte)0Xa0);
            StatLith = new Color((byte)0Xa3, (byte)0Xda, (byte)0X97, (byte)0Xe0);
            EasyPeasy = new Color((byte)0Xa3, (byte)0Xed, (byte)0Xa3, (byte)0Xff);
            BringIt = new Color((byte)0Xed, (byte)0Xa3, (byte)0Xa3, (byte)0Xff);
            MaxVolume = new Color((byte)0XFF, (byte)120, (byte)67, (byte)100);
            MedVolume = new Color((byte)139, (byte)69, (byte)19, (byte)100);
            MinVolume = new Color((byte)30, (byte)144, (byte)255, (byte)100);
            DisabledOption = new Color((byte)0X9C, (byte)0X18, (byte)0X18, (byte)0Xff);
        }
    }
}
