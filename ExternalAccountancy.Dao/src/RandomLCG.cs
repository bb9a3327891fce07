/*
 * Generates a repeatable pseudo-random sequence: each genRand step sets X to (A*X + C) mod 2^30.
 * mult does the multiply by binary double-and-add, so no intermediate product overflows long.
 */
using System;

namespace ExternalAccountancy.Dao;

public class RandomLCG
{
    private long M;
    private long A;
    private long C;

    private long X;

    private long mult(long a, long x, long m)
    {
        long c = 0;
        long i = 0;
        long n = 0;

        n = 0;
        i = 1;
        c = 1;
        while (i <= 64)
        {
            if ((a & c) != 0)
                n = (n + x) % m;
            x = (x + x) % m;
            c = c * 2;
            i = i + 1;
        }

        return n;
    }

    private long genRand()
    {
        X = (mult(A, X, M) + C) % M;
        return X;
    }

    public RandomLCG(long seed)
    {
        M = (long)Math.Pow(2, 30);
        A = 1103515245;
        C = 12345;
        X = seed;
    }

    /// <summary>
    /// Starting from seed 0, the first Next(1, 6) gets X = 12345 and returns 1 + 12345 % 6 = 4. The
    /// same seed always repeats the same sequence.
    /// </summary>
    public int Next(long min, long max)
    {
        return (int)(min + genRand() % (max - min + 1));
    }
}
