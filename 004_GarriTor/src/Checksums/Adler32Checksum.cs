/*
 * Computes Adler-32 checksums: Update folds a byte range into an earlier checksum and returns the
 * new one, so data can be summed chunk by chunk by passing each result back in.
 */
namespace Checksums
{
    internal sealed class Adler32Checksum
    {
        private const long Modulus = 65521L;
        private const int MaxBlock = 5552;

        public Adler32Checksum() { }

        #region CheckSum Accessors

        /// <summary>
        /// Start from 1. For the single byte 97 from adler 1: sum1 = 1 + 97 = 98 and sum2 = 98,
        /// giving 0x00620062.
        /// </summary>
        internal long Update(long adler, byte[] buffer, int index, int length)
        {
            // A null buffer gives 1, the starting value, whatever adler was.
            if (buffer == null)
                return 1L;

            long sum1 = adler & 0xFFFF;
            long sum2 = (adler >> 16) & 0xFFFF;

            while (length > 0)
            {
                int block = length < MaxBlock ? length : MaxBlock;
                length -= block;

                while (block >= 16)
                {
                    for (int i = 0; i < 16; i++)
                    {
                        sum1 += buffer[index++] & 0xFF;
                        sum2 += sum1;
                    }
                    block -= 16;
                }

                while (block != 0)
                {
                    sum1 += buffer[index++] & 0xFF;
                    sum2 += sum1;
                    block--;
                }

                // Both sums are reduced after each block of at most MaxBlock bytes, so they stay
                // small between blocks.
                sum1 %= Modulus;
                sum2 %= Modulus;
            }

            return (sum2 << 16) | sum1;
        }

        #endregion
    }
}
