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
				try
				{
					using (Game1 game = new Game1())
					{
						game.Run();
					}
				}
				catch (Exception exc)
				{
					// custom handler
					using (ExceptionGame game = new ExceptionGame(exc))
					{
						game.Run();
					}
				}
			}
        }
    }
    #endif
}
