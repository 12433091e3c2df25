/*
 * Plain data holder that pairs a ServiceID and a SegmentID with a CallCount.
 */
namespace Dorrabex.QMagic.WebApi.XTO
{
    public class AdvanceItem
    {
        public int ServiceID { get; set; }
        public int SegmentID { get; set; }
        public int CallCount { get; set; }
    }
}
