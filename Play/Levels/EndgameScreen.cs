/*
 * Builds the credits scene: a camera and a canvas whose CreditsScreen gets one text field, one
 * image and two lists, five card strings and five sprites that line up by position.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Levels
    {
        /// <summary>
        /// The credits: title cards and images that fade in and out, then the main menu.
        /// </summary>
        private static void EndgameScreen()
        {
            Camera();
            var canvas = new GameObject("Credits");
            canvas.AddComponent<Canvas>();
            var credits = canvas.AddComponent<CreditsScreen>();
            credits.TitleCard = Object("TitleCard", Vector3.zero, canvas.transform).AddComponent<TextMeshProUGUI>();
            // The image sits 2 units above the title card, which is at the canvas origin.
            credits.TitleImage = Object("TitleImage", new Vector3(0, 2), canvas.transform).AddComponent<Image>();
            credits.Cards.AddRange(new List<string>
            {
                "The End",
                "Design and Programming\\nThe Team",
                "Art and Animation\\nThe Team",
                "Music and Sound\\nThe Team",
                "Thank you for playing!",
            });
            // One entry per card, in the same order as Cards; the three middle cards get null and
            // so have no sprite.
            credits.Images.AddRange(new List<Sprite>
            {
                Resources.Load<Sprite>("Sprites/Credits/Ending"),
                null,
                null,
                null,
                Resources.Load<Sprite>("Sprites/Credits/Team"),
            });
        }
    }
}
