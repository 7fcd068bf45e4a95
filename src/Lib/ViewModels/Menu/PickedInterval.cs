/*
 * Holds two nullable integers, RowOne and RowTwo, each null until set.
 */
using Lib.Entity;

namespace Lib.ViewModels.Menu
{
    public class PickedInterval
    {
        public int? RowOne { get; set; }
        public int? RowTwo { get; set; }
    }
}
