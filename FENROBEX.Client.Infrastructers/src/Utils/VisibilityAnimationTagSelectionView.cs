/*
 * Animates the showing and hiding of TagsSelectionView elements by intercepting Visibility in a
 * coerce callback. An attached AnimationType picks a fade or a horizontal scale and seeds the
 * element's Tag with a bool flag. The coerce callback and the animation's Completed handler flip
 * this flag to tell a fresh request from the value that is replayed after a hide. A hide is first
 * coerced to Visible so the animation can play, and when it ends the real value is reapplied and
 * passes through.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace FENROBEX.Client.Infrastructers.Utils
{
    public class VisibilityAnimationTagSelectionView
    {
        static VisibilityAnimationTagSelectionView()
        {
            AnimationTypeProperty = DependencyProperty.RegisterAttached("AnimationType", typeof(AnimationType), typeof(VisibilityAnimationTagSelectionView),
                new FrameworkPropertyMetadata(AnimationType.None, OnAnimationTypePropertyChanged));

            // AddOwner with metadata overrides Visibility's metadata for TagsSelectionView only,
            // so CoerceVisibility runs on every Visibility change of that type.
            UIElement.VisibilityProperty.AddOwner(typeof(View.Tags.TagsSelectionView),
                new FrameworkPropertyMetadata(Visibility.Visible,
                VisibilityChanged, CoerceVisibility));
        }

      
        public static readonly DependencyProperty AnimationTypeProperty;
        public static AnimationType GetAnimationType(DependencyObject obj)
        {
            return (AnimationType)obj.GetValue(AnimationTypeProperty);
        }
        public static void SetAnimationType(DependencyObject obj, AnimationType value)
        {
            obj.SetValue(AnimationTypeProperty, value);
        }

        const int AnimationDuration = 300;
        private static void OnAnimationTypePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = dependencyObject as FrameworkElement;
            if (frameworkElement == null)
            {
                return;
            }

            // A bool Tag marks the element as animated, with the flag starting at false. A null
            // Tag is left untouched by the flag helper, which then always reports false.
            if (GetAnimationType(frameworkElement) != AnimationType.None)
            {
                frameworkElement.Tag = false;
            }
            else
            {
                frameworkElement.Tag = null;
            }
        }

        public enum AnimationType
        {
            None,
            Fade,
            ScaleTransformX
        }

        private static void VisibilityChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        { }

        private static object CoerceVisibility(DependencyObject dependencyObject, object baseValue)
        {
            var frameworkElement = dependencyObject as FrameworkElement;

            if (frameworkElement == null)
            {
                return baseValue;
            }

            var visibility = (Visibility)baseValue;

            // A request that changes nothing, or that arrives before the element is loaded, is
            // applied as given, without animation.
            if (visibility == frameworkElement.Visibility || !frameworkElement.IsLoaded)
            {
                return baseValue;
            }

            if (!IsHookedElement(frameworkElement))
            {
                return baseValue;
            }

            // The flag is true only for the value replayed after a hide, and that value passes
            // through. Example: Tag false and Collapsed requested, so the helper returns false,
            // Tag becomes true and the fade starts. On completion Collapsed is reapplied, the
            // helper returns true, Tag becomes false, and Collapsed is kept.
            if (UpdateAnimationStartedFlag(frameworkElement))
            {
                return baseValue;
            }

            var doubleAnimation = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromMilliseconds(AnimationDuration))
            };
            doubleAnimation.Completed += (sender, eventArgs) =>
            {
                // After a show, no second coerce call follows, so the flag is reset here.
                if (visibility == Visibility.Visible)
                {
                    UpdateAnimationStartedFlag(frameworkElement);
                }
                else
                {
                    // Setting the same binding again makes it push its source value, which runs
                    // the coerce callback a second time with the hidden value. Without a binding,
                    // a local set does the same.
                    if (BindingOperations.IsDataBound(frameworkElement, UIElement.VisibilityProperty))
                    {
                        var binding = BindingOperations.GetBinding(frameworkElement, UIElement.VisibilityProperty);
                        BindingOperations.SetBinding(frameworkElement, UIElement.VisibilityProperty, binding);
                    }
                    else
                    {
                        frameworkElement.Visibility = visibility;
                    }
                }
            };

            if (visibility == Visibility.Collapsed || visibility == Visibility.Hidden)
            {
                doubleAnimation.From = 1;
                doubleAnimation.To = 0;
            }
            else
            {
                doubleAnimation.From = 0;
                doubleAnimation.To = 1;
            }

            var animationType = GetAnimationType(frameworkElement);

            if (animationType == AnimationType.ScaleTransformX)
            {
                var storyboard = new Storyboard();
                Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(UserControl.LayoutTransform).(ScaleTransform.ScaleX)"));
                storyboard.Children.Add(doubleAnimation);
                storyboard.Begin(frameworkElement);
            }
            else if (animationType == AnimationType.Fade)
            {
                frameworkElement.BeginAnimation(UIElement.OpacityProperty, doubleAnimation);
            }

            // Visible is returned both for a show and during a hide, so the element stays on
            // screen while its animation plays.
            return Visibility.Visible;
        }

    

        private static bool IsHookedElement(FrameworkElement frameworkElement)
        {
            if (frameworkElement is View.Tags.TagsSelectionView)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the current flag and toggles it. A null Tag returns false and stays null.
        /// </summary>
        private static bool UpdateAnimationStartedFlag(FrameworkElement frameworkElement)
        {
            bool result = false;
            if (frameworkElement.Tag != null)
            {
                result = (bool)frameworkElement.Tag;
                frameworkElement.Tag = !result;
            }

            return result;
        }
    }
}
