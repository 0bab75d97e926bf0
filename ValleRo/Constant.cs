/*
 * Holds four named integer constants, 0, 1, 50 and 98.
 */
namespace ValleRo
{
    public static class Constant
    {
        public const int NumValue0 = 0;
        public const int NumValue1 = 1;
        public const int NumValue50 = 50;
        public const int NumValue98 = 98;
    }
}
