using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using CYNOVIA.Activities;

namespace MC.Helpers
{
    /// <summary>
    /// A date dialog opened on a date, optionally bounded by min and max; Selected gets the picked
    /// date.
    /// </summary>
    public class DatePickerDialogFragment : Android.Support.V4.App.DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        readonly Context mContext;
        readonly DateTime mDate;
        readonly DateTime? mMin;
        readonly DateTime? mMax;

        public event Action<DateTime> Selected;

        /// <summary>
        /// Android recreates fragments through this constructor.
        /// </summary>
        public DatePickerDialogFragment()
        {
            mDate = DateTime.Today;
        }

        public DatePickerDialogFragment(Context context, DateTime date, DateTime? min, DateTime? max)
        {
            mContext = context;
            mDate = date;
            mMin = min;
            mMax = max;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Java months are 0-based.
            var dialog = new DatePickerDialog(mContext ?? Context, this, mDate.Year, mDate.Month - 1, mDate.Day);
            if (mMin.HasValue)
                dialog.DatePicker.MinDate = DateTimeExtensions.CurrentTimeMillis(mMin.Value);
            if (mMax.HasValue)
                dialog.DatePicker.MaxDate = DateTimeExtensions.CurrentTimeMillis(mMax.Value);
            return dialog;
        }

        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            Selected?.Invoke(new DateTime(year, month + 1, dayOfMonth));
        }
    }
}
