/*
 * Extends the basic menu entry in two forms: a fixed-text entry drawn in a screen-chosen colour
 * and font, and a name/value entry. In the name/value form, the text comes from two delegates
 * called on every read of Text, Name or Value, so it reflects current values. That form is drawn
 * by a separate Draw overload, which centres the pair on the viewport, slides it with the screen
 * transition, and draws the name in the blue font and the value in the red font directly after it.
 * Selection fading still comes from the base Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using IxsaNia;

namespace GameStateManagement
{
    class MenuEntryInvaders : MenuEntry
    {

        string strExtraInfo;

        public delegate string GetName();
        public delegate string GetValue();


        GetName delGetName;
        GetValue delGetValue;

       /// <summary>
       /// When both delegates are set, Text is rebuilt as name plus value on each read and the
       /// stored text is ignored; the setter still writes only the stored text.
       /// </summary>
       public override string Text
        {
            get
            {
                if (delGetName != null && delGetValue != null)
                    return delGetName() + delGetValue();
                return text;
            }
            set { text = value; }
        }

       public string Name
       {
           get { if (delGetName != null) return delGetName(); return ""; }
       }

       public string Value
       {
           get { if (delGetValue != null) return delGetValue(); return ""; }
       }

       /// <summary>
       /// Returns true only when both delegates are present; an entry with just one of them counts
       /// as a plain entry.
       /// </summary>
       public bool IsNameValue
       {
           get
           {
               if (delGetName != null && delGetValue != null)
                   return true;
               return false;
           }
       }

      
        /// <summary>
        /// The base text is empty here because name and value come from the delegates.
        /// </summary>
        public MenuEntryInvaders(GetName delGetName, GetValue delGetValue)
           : base("")
        {
            this.delGetName = delGetName;
            this.delGetValue = delGetValue;
        }


        public MenuEntryInvaders(string text)
            : base(text)
        {

        }

        public MenuEntryInvaders(string text, string extra)
            : base(text)
        {
           
            
            this.strExtraInfo = extra;
        }


        public override void Draw(MenuScreen screen, Vector2 position,
                                    bool isSelected, GameTime gameTime)
        {
            // The selected colour comes from the screen instead of the fixed yellow the base class
            // uses.
            Color colour = isSelected ? screen.ColSelect : Color.White;
            SpriteFont font;
            

            double time = gameTime.TotalGameTime.TotalSeconds;
            float pulsate = (float)Math.Sin(time * 6) + 1;
            float scale = 1 + pulsate * 0.05f * selectionFade;

            colour = new Color(colour.R, colour.G, colour.B, screen.TransitionAlpha);

            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            
            // Uses the screen's own font when it has one, otherwise the manager's blue font.
            if (screen.Font1 != null)
                font = screen.Font1;
            else
                font = screenManager.BlueFont;
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);
            
            spriteBatch.DrawString(font, text, position, colour, 0,
                                   origin, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Lays out name and value on one line at height yPos and computes its own X position
        /// instead of taking one.
        /// </summary>
        public void Draw(MenuScreen screen, float yPos, float transitionOffset,
                                    bool isSelected, GameTime gameTime)
        {
            Viewport viewport = screen.ScreenManager.GraphicsDevice.Viewport;
            
            

            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 origPos;
            
            Vector2 namePosition = Vector2.Zero;
            Vector2 valuePosition = Vector2.Zero;
            Vector2 totalSize;
            Vector2 nameSize = Vector2.Zero;
            Vector2 valueSize = Vector2.Zero;
            
            Color colour = isSelected ? Color.Yellow : Color.White;
            
            double time = gameTime.TotalGameTime.TotalSeconds;
            float pulsate = (float)Math.Sin(time * 6) + 1;
            float scale = 1 + pulsate * 0.05f * selectionFade;

            // The scaled widths of name and value are summed to give the whole line width used for
            // centring, while the height comes from the name alone.
            totalSize = screen.ScreenManager.BlueFont.MeasureString(Name) * scale;
            
            totalSize.X += screen.ScreenManager.BlueFont.MeasureString(Value).X * scale;

            if (IsNameValue)
            {
                nameSize = screen.ScreenManager.BlueFont.MeasureString(Name) * scale;
                valueSize = screen.ScreenManager.BlueFont.MeasureString(Value) * scale;
            }


            // Example: with a viewport 800 wide and a total width of 300, the left edge is (800 -
            // 300) / 2 = 250.
            origPos = new Vector2((viewportSize.X - (totalSize.X)) / 2, yPos);
            
            
            // While the screen transitions on, the line shifts left by transitionOffset times 256.
            // In every other state it shifts right by transitionOffset times 512, so an offset of
            // 0.5 moves it 256 pixels right.
            if (screen.ScreenState == ScreenState.TransitionOn)
                origPos.X -= transitionOffset * 256;
            else
                origPos.X += transitionOffset * 512;


            if (IsNameValue)
            {
                // Draw the name at the original pos and the value to the right of the name

                namePosition = origPos;
                // The value starts exactly where the scaled name ends, leaving no gap between
                // them.
                valuePosition = new Vector2(origPos.X + nameSize.X, origPos.Y);
            }
            colour = new Color(colour.R, colour.G, colour.B, screen.TransitionAlpha);

            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont nameFont = screenManager.BlueFont;
            // Name and value use different fonts but share one origin, taken from the name font's
            // line spacing.
            SpriteFont valueFont = screenManager.RedFont;


            Vector2 origin = new Vector2(0, nameFont.LineSpacing / 2);

            spriteBatch.DrawString(nameFont, Name, namePosition, colour,0, origin, scale, SpriteEffects.None,0);
            // Value in red font

            spriteBatch.DrawString(valueFont, Value, valuePosition, colour, 0, origin, scale, SpriteEffects.None, 0);  

        }

        public override void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            base.Update(screen, isSelected, gameTime);
        }



        public override int GetHeight(MenuScreen screen)
        {
            // The height is only the red font's line spacing, without the 20-pixel gap the base
            // class adds, so these entries pack tighter.
            return screen.ScreenManager.RedFont.LineSpacing ;
        }
    }
}
