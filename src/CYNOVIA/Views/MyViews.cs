using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace CYNOVIA.Views
{
    /// <summary>
    /// The app's text view, inflated from layouts; it adds nothing to TextView.
    /// </summary>
    public class MyTextView : TextView
    {
        public MyTextView(Context context) : base(context) { }
        public MyTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MyTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public MyTextView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    /// <summary>
    /// The app's edit field, inflated from layouts; it adds nothing to EditText.
    /// </summary>
    public class MyEditText : EditText
    {
        public MyEditText(Context context) : base(context) { }
        public MyEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MyEditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public MyEditText(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    /// <summary>
    /// The app's button, inflated from layouts; it adds nothing to Button.
    /// </summary>
    public class MyButton : Button
    {
        public MyButton(Context context) : base(context) { }
        public MyButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MyButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public MyButton(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace MC.Views
{
    /// <summary>
    /// The same text view under the name that the screens of the MC namespace use.
    /// </summary>
    public class MyTextView : CYNOVIA.Views.MyTextView
    {
        public MyTextView(Context context) : base(context) { }
        public MyTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MyTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public MyTextView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class MyEditText : CYNOVIA.Views.MyEditText
    {
        public MyEditText(Context context) : base(context) { }
        public MyEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MyEditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public MyEditText(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class MyButton : CYNOVIA.Views.MyButton
    {
        public MyButton(Context context) : base(context) { }
        public MyButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MyButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public MyButton(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}
