/*
 * Feeds the introduction pages to a FragmentPagerAdapter. The constructor builds one
 * IntroductionFragment for every Introduction up front, and each fragment shares the same
 * parentDelegate. GetItem serves those fragments by index.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using AndroidX.Fragment.App;
using Java.Lang;
using EvneRex.Interfaces;
using EvneRex.Models;

namespace EvneRex
{
    public class IntroductionPageAdapter: FragmentPagerAdapter
    {
        private Context mContext;
        private IntroductionPages introductionPages;
        private List<Fragment> fragments = new List<Fragment>();

        public IntroductionPageAdapter(FragmentManager fm, Context context, IIntroductionFragment parentDelegate) : base(fm, FragmentPagerAdapter.BehaviorResumeOnlyCurrentFragment)
        {
            mContext = context;
            introductionPages = new IntroductionPages(context);
            introductionPages.Introductions.ForEach((obj) =>
            {
                var fragment = new IntroductionFragment(obj);
                fragment.parentDelegate = parentDelegate;
                fragments.Add(fragment);
            });

        }

        /// <summary>
        /// This equals the fragment count, because the constructor added exactly one fragment per
        /// introduction.
        /// </summary>
        public override int Count => introductionPages.Introductions.Count;

        public override Fragment GetItem(int position)
        {
            return fragments[position];
        }

        /// <summary>
        /// The base call can return a fragment that the FragmentManager already holds, for example
        /// after a restore. Writing it back keeps the list pointing at the fragment the pager
        /// actually shows.
        /// </summary>
        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var item = base.InstantiateItem(container, position);
            fragments[position] = (Fragment)item;

            return item;
        }
    }
}
