/*
 * Holds nothing but integer constant pairs: each sprite name has an ox_ constant and an oy_
 * constant, and callers read them as SpriteOrigins.ox_name and SpriteOrigins.oy_name. Nothing
 * changes at run time, so no call order or shared state is involved. Because they are const, the
 * values are built into the code that reads them, and a change takes effect only after that code
 * is rebuilt.
 */
namespace IxsaNia
{
    /// <summary>
    /// Has only const members, so it is used by name and an instance would carry nothing.
    /// </summary>
    class SpriteOrigins
    {
        /// <summary>
        /// The ox_ and oy_ constants with the same suffix belong to one sprite, so edit both halves
        /// of a pair together.
        /// </summary>
        public const int ox_bulletexplosion = 328;
        public const int oy_bulletexplosion = 650;

        /// <summary>
        /// Bullet-trail pairs exist for blue, green, lightblue, orange, pink, purple, red, white
        /// and yellow, plus a separate red Rotated pair.
        /// </summary>
        public const int ox_bullettrailblue = 489;
        public const int oy_bullettrailblue = 258;

        public const int ox_bullettrailgreen = 489;
        public const int oy_bullettrailgreen = 282;

        public const int ox_bullettraillightblue = 860;
        public const int oy_bullettraillightblue = 0;

        public const int ox_bullettrailorange = 860;
        public const int oy_bullettrailorange = 24;

        public const int ox_bullettrailpink = 855;
        public const int oy_bullettrailpink = 37;

        public const int ox_bullettrailpurple = 844;
        public const int oy_bullettrailpurple = 53;

        public const int ox_bullettrailred = 847;
        public const int oy_bullettrailred = 53;

        /// <summary>
        /// The Rotated pair has its own values and is not derived from ox_bullettrailred and
        /// oy_bullettrailred.
        /// </summary>
        public const int ox_bullettrailredRotated = 390;
        public const int oy_bullettrailredRotated = 314;

        public const int ox_bullettrailwhite = 850;
        public const int oy_bullettrailwhite = 53;

        public const int ox_bullettrailyellow = 858;
        public const int oy_bullettrailyellow = 48;

        /// <summary>
        /// Each of invader, invader2 and invader3 has four pairs, with the suffixes _bl, _br, _tl
        /// and _tr; a caller choosing by variant and suffix must take both halves from the same
        /// variant.
        /// </summary>
        public const int ox_invader_bl = 423;
        public const int oy_invader_bl = 286;


        public const int ox_invader_br = 812;
        public const int oy_invader_br = 84;

        public const int ox_invader_tl = 390;
        public const int oy_invader_tl = 258;

        public const int ox_invader_tr = 812;
        public const int oy_invader_tr = 0;




        public const int ox_invader2_bl = 456;
        public const int oy_invader2_bl = 258;

        public const int ox_invader2_br = 328;
        public const int oy_invader2_br = 588;


        public const int ox_invader2_tl = 390;
        public const int oy_invader2_tl = 286;

        public const int ox_invader2_tr = 812;
        public const int oy_invader2_tr = 28; 


        public const int ox_invader3_bl = 456;
        public const int oy_invader3_bl = 285;

        public const int ox_invader3_br = 812;
        public const int oy_invader3_br = 111;

        public const int ox_invader3_tl = 423;
        public const int oy_invader3_tl = 258;

        public const int ox_invader3_tr = 812;
        public const int oy_invader3_tr = 56;



        public const int ox_invaderbullet1 = 844;
        public const int oy_invaderbullet1 = 0;

        public const int ox_invaderbullet2 = 844;
        public const int oy_invaderbullet2 = 13;

        /// <summary>
        /// The invadertype1 to invadertype3 pairs are separate from the invader, invader2 and
        /// invader3 sets above and from the invadertype trail pairs at the end.
        /// </summary>
        public const int ox_invadertype1 = 0;
        public const int oy_invadertype1 = 258;

        public const int ox_invadertype2 = 195;
        public const int oy_invadertype2 = 258;

        public const int ox_invadertype3 = 390;
        public const int oy_invadertype3 = 320;

        /// <summary>
        /// One pair for each player number, 1 to 4.
        /// </summary>
        public const int ox_player1 = 0;
        public const int oy_player1 = 588;

        public const int ox_player2 = 164;
        public const int oy_player2 = 588;

        public const int ox_player3 = 585;
        public const int oy_player3 = 320;

        public const int ox_player4 = 585;
        public const int oy_player4 = 544;

        public const int ox_playerbullet = 489;
        public const int oy_playerbullet = 306;

        public const int ox_playerexplosion = 492;
        public const int oy_playerexplosion = 0;

        public const int ox_playerrocket = 844;
        public const int oy_playerrocket = 37;

        public const int ox_playerrocketRotated = 844;
        public const int oy_playerrocketRotated = 26;

        /// <summary>
        /// Power-up trails have a plain pair plus blue, green, lightblue, orange, pink, purple and
        /// red pairs, but no white or yellow pair, so some bullet-trail colours have no power-up
        /// trail to match.
        /// </summary>
        public const int ox_poweruptrail = 328;
        public const int oy_poweruptrail = 615;

        public const int ox_poweruptrailblue = 360;
        public const int oy_poweruptrailblue = 588;

        public const int ox_poweruptrailgreen = 812;
        public const int oy_poweruptrailgreen = 138;

        public const int ox_poweruptraillightblue = 356;
        public const int oy_poweruptraillightblue = 615;

        public const int ox_poweruptrailorange = 812;
        public const int oy_poweruptrailorange = 165;

        public const int ox_poweruptrailpink = 812;
        public const int oy_poweruptrailpink = 192;

        public const int ox_poweruptrailpurple = 812;
        public const int oy_poweruptrailpurple = 219;

        public const int ox_poweruptrailred = 812;
        public const int oy_poweruptrailred = 246;



        public const int ox_ufo = 0;
        public const int oy_ufo = 0;

        /// <summary>
        /// The three trail pairs share an oy value of 812, with ox values of 0, 65 and 130.
        /// </summary>
        public const int ox_invadertype1trail = 0;
        public const int oy_invadertype1trail = 812;
        public const int ox_invadertype2trail = 65;
        public const int oy_invadertype2trail = 812;
        public const int ox_invadertype3trail = 130;
        public const int oy_invadertype3trail = 812;


    }
}
