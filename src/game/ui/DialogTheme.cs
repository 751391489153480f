/*
 * Holds the four colors a dialog applies to its box, body text, title tab and title text.
 */
using game.texture;
using game.ninepatch;
using Microsoft.Xna.Framework;

namespace game.ui
{
	public class DialogTheme
	{
		/// <summary>
		/// A shared, mutable instance that Dialog.Display uses when no theme was given.
		/// </summary>
		public static DialogTheme DEFAULT = new DialogTheme();

		public Color DialogMainColor = Color.White;
		public Color DialogTextColor = Color.WhiteSmoke;
		public Color TitleMainColor = Color.White;
		public Color TitleTextColor = Color.WhiteSmoke;

		public DialogTheme()
		{
		}
	}
}
