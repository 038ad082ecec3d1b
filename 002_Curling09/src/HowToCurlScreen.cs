/*
 * Tutorial popup that fills the slideshow with nine slide textures and takes its title from
 * resources.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using dadooGames.UI;

namespace Curling09
{
    public class HowToCurlScreen : SlideshowScreen
    {
        public HowToCurlScreen()
            : base()
        {
            Title = Resources.HowToCurl_Title;
        }

        public override void LoadContent()
        {
            // Loads Tutorial/slide1 through Tutorial/slide9 before base.LoadContent, so the layout
            // and the page counter see all nine slides.
            for (int i = 1; i < 10; i++)
            {
                AddSlide(Game.Content.Load<Texture2D>("Tutorial/slide" + i));
            }
            base.LoadContent();
        }
    }
}
