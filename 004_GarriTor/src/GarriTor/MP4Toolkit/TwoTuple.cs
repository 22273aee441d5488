/*
 * Mutable generic holder of two public fields, with no behaviour.
 */
namespace GarriTor.MP4Toolkit
{
    public class TwoTuple<T1, T2>
    {
        public T1 Value1;
        public T2 Value2;
    }
}
