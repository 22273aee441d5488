/*
 * Mutable generic holder of three public fields, with no behaviour.
 */
namespace GarriTor.MP4Toolkit
{
    public class ThreeTuple<T1, T2, T3>
    {
        public T1 Value1;
        public T2 Value2;
        public T3 Value3;
    }
}
