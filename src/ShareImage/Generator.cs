using UnityEngine;
using UnityEngine.UI;

namespace ShareImage
{
    /// <summary>
    /// The share card. Its labels show the round's score and best, and Generate paints the tower
    /// picture over the background colour to make the image that gets shared.
    /// </summary>
    public class Generator : MonoBehaviour
    {
        public Text scoreText;
        public Text bestText;
        public Image background;
        Color bgColor;
        Texture2D tower;

        public void AssignGraphics(int score, int best, Color bgColor, Texture2D tower, Sprite bg)
        {
            scoreText.text = score + string.Empty;
            bestText.text = best + string.Empty;
            background.sprite = bg;
            background.color = bgColor;
            this.bgColor = bgColor;
            this.tower = tower;
        }

        /// <summary>
        /// Returns null when there is no tower image to share.
        /// </summary>
        public Texture2D Generate()
        {
            if (tower == null)
                return null;

            // Each tower pixel is blended over the background by its own alpha, so empty sky
            // shows the background colour.
            Color[] pixels = tower.GetPixels();
            for (int i = 0; i < pixels.Length; i++)
            {
                Color c = pixels[i];
                pixels[i] = Color.Lerp(bgColor, new Color(c.r, c.g, c.b, 1f), c.a);
            }

            var image = new Texture2D(tower.width, tower.height);
            image.SetPixels(pixels);
            image.Apply();
            return image;
        }
    }
}
