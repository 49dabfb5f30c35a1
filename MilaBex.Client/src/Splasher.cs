/*
 * Keeps one shared splash window that callers assign through Splash. ShowSplash and CloseSplash do
 * nothing until that window is set.
 */
using System;
using System.Windows;

namespace MilaBex.Client
{
    // Holds the splash window and shows or hides it
    public static class Splasher
    {
        private static Window mSplash = null;

        public static Window Splash
        {
            get { return mSplash; }
            set { mSplash = value; }
        }

        public static void ShowSplash()
        {
            if (mSplash != null)
            {
                mSplash.Show();
            }               
        }

        public static void CloseSplash()
        {
            if (mSplash != null)
            {
                // Closing only collapses the window, and disposes it if it implements IDisposable.
                // mSplash keeps its reference, so a later ShowSplash reuses the same object.
                mSplash.Visibility = Visibility.Collapsed;

                if (mSplash is IDisposable)
                    (mSplash as IDisposable).Dispose();
            }
        }
    }
    
}
