/*
 * Animates the toolbar's hamburger and back-arrow icon on command rather than from drawer
 * movement. Each animate method runs a ValueAnimator between 0 and 1 and feeds every frame to
 * OnDrawerSlide, which the base toggle uses to set the icon's progress. currentState records which
 * end the icon was last sent to, so a repeated call does nothing. While it is in arrow state,
 * OnOptionsItemSelected turns home taps into the activity's back handling.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.Animations;

namespace STAmina.Droid.Helpers
{
    public class ManualActionBarDrawerToggle : ActionBarDrawerToggle, ValueAnimator.IAnimatorUpdateListener
    {
        /// <summary>
        /// Slide offsets passed to OnDrawerSlide: 0 gives the menu icon and 1 gives the arrow.
        /// </summary>
        private const float MENU_POSITION = 0f;
        private const float ARROW_POSITION = 1f;
        int animationLength;
        readonly DrawerLayout drawerLayout;
        Activity activity;
        State currentState;

        public ManualActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, Toolbar toolbar, int openDrawerContentDescriptionResource, int closeDrawerContentDescriptionResource)
          : base(activity, drawerLayout, openDrawerContentDescriptionResource, closeDrawerContentDescriptionResource)
        {
            // The duration, in milliseconds, comes from the platform's short animation time.
            this.animationLength = activity.Resources.GetInteger(Android.Resource.Integer.ConfigShortAnimTime);
            this.drawerLayout = drawerLayout;
            this.activity = activity;
            // Because it starts as MENU, a first call to AnimateToMenu returns without animating.
            this.currentState = State.MENU;
        }

        private enum State
        {
            UP_ARROW,
            MENU
        }

        public void AnimateToBackArrow()
        {
            // This guard keeps a repeat call from replaying the animation from 0, which would make
            // the icon jump.
            if (currentState == State.UP_ARROW)
            {
                return;
            }

            ValueAnimator anim = ValueAnimator.OfFloat(MENU_POSITION, ARROW_POSITION);
            // Each frame reaches OnAnimationUpdate, which turns the animated value into a slide
            // offset.
            anim.AddUpdateListener(this);
            anim.SetInterpolator(new DecelerateInterpolator());
            anim.SetDuration(animationLength);
            anim.Start();
            // The state flips when the animation starts, not when it ends, so a call in the
            // opposite direction is accepted at once.
            currentState = State.UP_ARROW;
        }

        public void AnimateToMenu()
        {
            if (currentState == State.MENU)
            {
                return;
            }

            ValueAnimator anim = ValueAnimator.OfFloat(ARROW_POSITION, MENU_POSITION);
            anim.AddUpdateListener(this);
            anim.SetInterpolator(new DecelerateInterpolator());
            anim.SetDuration(animationLength);
            anim.Start();
            currentState = State.MENU;
        }

        public void OnAnimationUpdate(ValueAnimator animation)
        {
            // OfFloat boxes floats into AnimatedValue; a value of 0.75 draws the icon
            // three-quarters of the way to the arrow.
            float offset = (float)animation.AnimatedValue;
            OnDrawerSlide(drawerLayout, offset);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            // In arrow state a home tap means back, so it bypasses the base toggle, which would
            // act on the drawer.
            if (id == Android.Resource.Id.Home && currentState == State.UP_ARROW)
            {
                activity.OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
