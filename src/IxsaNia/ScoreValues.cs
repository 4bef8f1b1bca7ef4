/*
 * Holds the game's point values for scoring events as process-wide static state, so any code can
 * read a value and any code can overwrite it through a setter, with the change seen by every later
 * reader. Most bonuses come as a pair: a settable integer amount and a read-only label string for
 * the same event. The three invader scores, PowerupBonus and HighlightedInvaderBonus have amounts
 * only, with no label. Nothing here resets a changed value, so the defaults in the field
 * initializers hold only until a setter is first called.
 */
namespace IxsaNia
{
    class ScoreValues
    {
        /// <summary>
        /// Per-kind invader kill scores; the defaults double from one kind to the next, 50, 100
        /// then 200.
        /// </summary>
        public static int Invader1Score
        {
            get { return invader1Score; }
            set { invader1Score = value; }
        }


        public static int Invader2Score
        {
            get { return invader2Score; }
            set { invader2Score = value; }
        }


        public static int Invader3Score
        {
            get { return invader3Score; }
            set { invader3Score = value; }
        }

        /// <summary>
        /// Amount and label are kept apart: the setter changes only the number, while the matching
        /// label, "PING-PONG", has no setter and stays fixed.
        /// </summary>
        public static int PingPongBonus
        {
            get { return pingPongBonus; }
            set { pingPongBonus = value; }
        }

        /// <summary>
        /// Getter only, so callers can read the label but cannot replace it at run time.
        /// </summary>
        public static string PingPongString
        {
            get
            {
                return pingPongString;
            }
        }

        public static int DiveBomberHitBonus
        {
            get { return diveBomberHitBonus; }
            set { diveBomberHitBonus = value; }
        }
        
        public static string DiveBomberHitString
        {
            get
            {
                return diveBomberHitString;
            }
        }

        public static int SideSplitterFinishBonus
        {
            get { return sideSplitterFinishBonus; }
            set { sideSplitterFinishBonus = value; }
        }
        
        public static string SideSplitterFinishString
        {
            get
            {
                return sideSplitterFinishString;
            }
        }


        public static int SideGunFinishBonus
        {
            get { return sideGunFinishBonus; }
            set { sideGunFinishBonus = value; }
        }
        
        public static string SideGunFinishString
        {
            get
            {
                return sideGunFinishString;
            }
        }



        public static int BounceFinishBonus
        {
            get { return bounceFinishBonus; }
            set { bounceFinishBonus = value; }
        }

        public static string BounceFinishString
        {
            get
            {
                return bounceFinishString;
            }
        }

        public static int BounceBonus
        {
            get { return bounceBonus; }
            set { bounceBonus = value; }
        }

        public static string BounceString
        {
            get
            {
                return bounceString;
            }
        }

        public static int RocketBonus
        {
            get { return rocketBonus; }
            set { rocketBonus = value; }
        }

        public static string RocketString
        {
            get
            {
                return rocketString;
            }
        }

        public static int SideRocketBonus
        {
            get { return sideRocketBonus; }
            set { sideRocketBonus = value; }
        }

        public static string SideRocketString
        {
            get
            {
                return sideRocketString;
            }
        }

        
        public static int RewindHitBonus
        {
            get { return rewindHitBonus; }
            set { rewindHitBonus = value; }
        }

        public static string RewindHitString
        {
            get
            {
                return rewindHitString;
            }
        }

        /// <summary>
        /// No label property pairs with this amount, unlike most of the bonuses here.
        /// </summary>
        public static int PowerupBonus
        {
            get { return powerupBonus; }
            set { powerupBonus = value; }
        }

        public static int UfoBlasterBonus
        {
            get { return ufoBlasterBonus; }
            set { ufoBlasterBonus = value; }
        }

        public static string UfoBlasterString
        {
            get
            {
                return ufoBlasterString;
            }
        }

        /// <summary>
        /// The label returned alongside this amount reads "PLASMA-BLASTER", so the shown text does
        /// not follow the property name.
        /// </summary>
        public static int BonusBallBlasterBonus
        {
            get { return bonusBallBlasterBonus; }
            set { bonusBallBlasterBonus = value; }
        }

        public static string BonusBallBlasterString
        {
            get
            {
                return bonusBallBlasterString;
            }
        }

        public static int MegaUfoBlasterBonus
        {
            get { return megaUfoBlasterBonus; }
            set { megaUfoBlasterBonus = value; }
        }

        public static string MegaUfoBlasterString
        {
            get
            {
                return megaUfoBlasterString;
            }
        }

        public static int MegaBonusBallBlasterBonus
        {
            get { return megaBonusBallBlasterBonus; }
            set { megaBonusBallBlasterBonus = value; }
        }

        public static string MegaBonusBallBlasterString
        {
            get
            {
                return megaBonusBallBlasterString;
            }
        }

        public static int SharpShooterBonus
        {
            get { return sharpShooterBonus; }
            set { sharpShooterBonus = value; }
        }

        public static string SharpShooterString
        {
            get
            {
                return sharpShooterString;
            }
        }

        public static int SideSplitterBonus
        {
            get { return sideSplitterBonus; }
            set { sideSplitterBonus = value; }
        }

        public static string SideSplitterString
        {
            get
            {
                return sideSplitterString;
            }
        }

        public static int MegaSideSplitterBonus
        {
            get { return megaSideSplitterBonus; }
            set { megaSideSplitterBonus = value; }
        }

        public static string MegaSideSplitterString
        {
            get
            {
                return megaSideSplitterString;
            }
        }

        /// <summary>
        /// Amount only, with no label; its default is 100.
        /// </summary>
        public static int HighlightedInvaderBonus
        {
            get { return highlightedInvaderBonus; }
            set { highlightedInvaderBonus = value; }
        }


        /// <summary>
        /// Static initializers run once, before the class is first used, so the properties above
        /// can return these fields even though they are declared further down.
        /// </summary>
        private static int invader1Score = 50;
        private static int invader2Score = 100;
        private static int invader3Score = 200;

        /// <summary>
        /// Each basic blaster bonus has a mega version worth 10000: for UFO blasts that is 10 times
        /// the 1000 default, and for the plasma blast it is 100 times the 100 default.
        /// </summary>
        private static int ufoBlasterBonus = 1000;
        private static string ufoBlasterString = "UFO-BLASTER";
        private static int bonusBallBlasterBonus = 100;
        private static string bonusBallBlasterString = "PLASMA-BLASTER";
        private static int megaUfoBlasterBonus = 10000;
        private static string megaUfoBlasterString = "MEGA-UFO-BLASTER!";
        private static int megaBonusBallBlasterBonus = 10000;
        private static string megaBonusBallBlasterString = "MEGA-PlASMA-BLASTER!";
        private static int sharpShooterBonus = 500;
        private static string sharpShooterString = "SHARP-SHOOTER";
        /// <summary>
        /// Side-splitter follows the same pattern: 500 normally, and 20 times that, 10000, for the
        /// mega version.
        /// </summary>
        private static int sideSplitterBonus = 500;
        private static string sideSplitterString = "SIDE-SPLITTER";
        private static int megaSideSplitterBonus = 10000;
        private static string megaSideSplitterString = "MEGA-SIDE-SPLITTER!";

        /// <summary>
        /// These three share a 3000 default but keep separate fields, so a setter can retune one
        /// without touching the others.
        /// </summary>
        private static int bounceBonus = 3000;
        private static string bounceString = "BOUNCE BABY BOUNCE!";
        private static int rocketBonus = 3000;
        private static string rocketString = "GOOD ROCKETING!";
        private static int sideRocketBonus = 3000;
        private static string sideRocketString = "SIDE SMASHER!";

        private static int rewindHitBonus = 2000;
        private static string rewindHitString = "Rewind Hit!";

        /// <summary>
        /// Finish bonuses are the largest defaults; the side-splitter finish, at 20000, is double
        /// the bounce and side-gun finishes.
        /// </summary>
        private static int bounceFinishBonus = 10000;
        private static string bounceFinishString = "BOUNCE FINISH!";

        private static int sideSplitterFinishBonus = 20000;
        private static string sideSplitterFinishString = "SIDE-SPLITTER FINISH!";

        private static int sideGunFinishBonus = 10000;
        private static string sideGunFinishString = "SIDE-GUN FINISH!";

        /// <summary>
        /// The value behind DiveBomberHitBonus; its label reads "QUICK-SHOT".
        /// </summary>
        private static int diveBomberHitBonus = 500;
        private static string diveBomberHitString = "QUICK-SHOT";

        private static int pingPongBonus = 500;
        private static string pingPongString = "PING-PONG";

        /// <summary>
        /// The powerup default, 2000, matches the rewind-hit bonus above.
        /// </summary>
        private static int powerupBonus = 2000;
        private static int highlightedInvaderBonus = 100;
   }
}
