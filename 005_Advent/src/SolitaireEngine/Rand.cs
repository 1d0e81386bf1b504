using System;

namespace SolitaireEngine
  {
  /// <summary>
  /// Seeded xorshift generator (Marsaglia's four-word form): one seed always gives the same
  /// sequence, so a game seed deals the same game again. Instance is the shared unseeded one.
  /// </summary>
  public class Rand
    {
    const double REAL_UNIT_INT = 1.0 / (int.MaxValue + 1.0);
    const uint Y = 842502087, Z = 3579807591, W = 273326509;
    static Rand instance;
    uint x, y, z, w;
    //-------------------------------------
    public static Rand Instance
      {
      get
        {
        if (instance == null)
          instance = new Rand();
        return instance;
        }
      }
    //-------------------------------------
    public Rand()
      { Reinitialise(Environment.TickCount); }
    //-------------------------------------
    public void Reinitialise(int seed)
      {
      x = (uint)seed;
      y = Y;
      z = Z;
      w = W;
      }
    //-------------------------------------
    uint NextUInt()
      {
      uint t = x ^ (x << 11);
      x = y; y = z; z = w;
      return w = (w ^ (w >> 19)) ^ (t ^ (t >> 8));
      }
    //-------------------------------------
    /// <summary>
    /// A value from 0 to int.MaxValue - 1.
    /// </summary>
    public int Next()
      {
      uint r;
      do r = NextUInt() & 0x7FFFFFFF; while (r == 0x7FFFFFFF);
      return (int)r;
      }
    //-------------------------------------
    /// <summary>
    /// A value from 0.0 up to but not including 1.0.
    /// </summary>
    public double NextDouble()
      { return REAL_UNIT_INT * (int)(0x7FFFFFFF & NextUInt()); }
    }
  }
