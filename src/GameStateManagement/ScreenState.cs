using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace GameStateManagement
{
    /// <summary>
    /// Enum describes the screen transition state.
    /// </summary>
    public enum ScreenState
    {
        /// <summary>  The screen is still animating and transitioning on.  </summary>
        TransitionOn,

        /// <summary>  The screen is active and is the focus of the input/update.  </summary>
        Active,

        /// <summary>  The screen is animating, transitioning off, before being removed.  </summary>
        TransitionOff,

        /// <summary>  The screen is Hidden because another screen covers it, such as a pop-up.  The "hidden" concept includes the appropriate "update" behaviour.  </summary>
        Hidden,
    }
}
