using System;

namespace IxsaNia
{
    #if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
			// add exception handling
			if (System.Diagnostics.Debugger.IsAttached)
			{
				using (Game1 game = new Game1())
				{
					game.Run();
				}
			}
			else
			{
				// The main game is disposed only after the crash screen has run: MonoGame DesktopGL
				// deletes a disposed game's GL context late, while the next game's context is current.
				Game1 mainGame = null;
				try
				{
					mainGame = new Game1();
					mainGame.Run();
				}
				catch (Exception exc)
				{
					// custom handler
					using (ExceptionGame game = new ExceptionGame(exc))
					{
						game.Run();
					}
				}
				finally
				{
					if (mainGame != null)
						mainGame.Dispose();
				}
			}
        }
    }
    #endif
}
