/*
 * Defines the onboarding slides: each Introduction pairs a position with a localized title and a
 * drawable id, and IntroductionPages builds six of them from string resources in display order.
 */
using System.Collections.Generic;
using Android.Content;
using EvneRex;


namespace EvneRex.Models
{
    public class Introduction
    {
        public string Title { get; set; }
        public int Image { get; set; }
        public int Position { get; set; }

        public Introduction(int position, string title, int image)
        {
            Position = position;
            Title = title;
            Image = image;
        }
    }

    public class IntroductionPages
    {
        /// <summary>
        /// Used as the last slide's Position. Because it is a mutable static, changing it alters
        /// the position given to that slide for every page set built afterwards.
        /// </summary>
        public static int IntroductionsLastIndex = 5;
        public List<Introduction> Introductions { get; set; }

        public IntroductionPages(Context context)
        {
            // The positions 0 to 5 match the list indexes as long as IntroductionsLastIndex stays
            // 5.
            Introductions = new List<Introduction> {
                new Introduction(0,context.GetString(Resource.String.introduction_slide_1), Resource.Drawable.ic_introduction_scenes),
                new Introduction(1,context.GetString(Resource.String.introduction_slide_2),Resource.Drawable.ic_introduction_animation),
                new Introduction(2,context.GetString(Resource.String.introduction_slide_3),Resource.Drawable.ic_introduction_fire),
                new Introduction(3,context.GetString(Resource.String.introduction_slide_4),Resource.Drawable.ic_introduction_ac),
                new Introduction(4,context.GetString(Resource.String.introduction_slide_5),Resource.Drawable.ic_introduction_multimedia),
                new Introduction(IntroductionsLastIndex, context.GetString(Resource.String.introduction_slide_6), Resource.Drawable.ic_introduction_alarm)
            };
        }
    }
}
