using System;

namespace GALLAREN
{
    public static class StrMidle
    {
        /// <summary>
        /// Resamples input to outlen bytes by area-weighted averaging. Each output byte integrates
        /// a window of inlen/outlen input samples. For example, inlen 4 and outlen 2 gives mult 0.5
        /// and k 2, so each output is the sum of two inputs times 0.5. Returns 1 on a straight copy
        /// and 0 otherwise.
        /// </summary>
        public static int Str_midle(
            byte[] input, byte[] output, int inlen, int outlen)
        {
            int i, j;
            double m, k;
            double mult = (double)outlen / (double)inlen;
            k = 1.0 / mult;
            double xin = k;
            double xout = 1;
            
            m = 0;
            if (inlen == outlen)
            {
                // Equal lengths need no averaging. This exit also avoids the outlen - 2 access
                // below when outlen is 1.
                Array.Copy(input, output, inlen);
                return 1;
            }
            i = 0;
            j = 0;
            while ((j < outlen) && (i < inlen))
            {
                if (xout < xin)
                {
                    m += input[i] * xout;
                    xin -= xout;
                    xout = 1.0;
                    i++;
                }
                else
                {
                    m += input[i] * xin;
                    output[j] = (byte)(m * mult);
                    m = 0;
                    xout -= xin;
                    xin = k;
                    j++;
                }
            }
            // The last slot is copied from its neighbour because rounding can end the loop before
            // the final output is written. A single slot has no neighbour and keeps its value.
            if (outlen > 1)
                output[outlen - 1] = output[outlen - 2];
            return 0;
        }
    }
}

//--------------------------- FIN FILE ------------------------------
