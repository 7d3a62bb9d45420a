// Stand-in for the UI.Dates date picker package: a date holder.
using System;

namespace UI.Dates
{
    public class DatePicker : UnityEngine.MonoBehaviour
    {
        public DateTime SelectedDate = DateTime.Today;
    }
}
