/*
 * Serves a ViewPager2 from a list of fragments filled beforehand through AddFragment.
 * CreateFragment and GetItem both return the stored instance at that index instead of building a
 * new one.
 */
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Adapter;
using System.Collections.Generic;

namespace FENROBEX.Mobile.Data
{
    public class LoginViewPagerAdapter : FragmentStateAdapter
    {
        public LoginViewPagerAdapter(FragmentActivity sfm) :base (sfm)
        {
            Fragments = new List<Fragment>();
        }
        public List<Fragment> Fragments { get; set; }
        public void AddFragment(Fragment fragment)
        {
            Fragments.Add(fragment);
        }
        public override int ItemCount => Fragments.Count;
        public Fragment GetItem(int position)
        {
            return Fragments[position];
        }
        /// <summary>
        /// An index outside the list throws ArgumentOutOfRangeException.
        /// </summary>
        public override Fragment CreateFragment(int p0)
        {
            return Fragments[p0];
        }
    }
}
