/*
 * Static helpers: linear interpolation for floats and ints, console logging, and reflection over
 * an object's public fields, matched by lower-cased name against a rules string.
 */
using System;
using System.Reflection;

namespace SolitaireEngine
  {
  public class Utility
    {
    public static float Lerp(float from, float to, float percent)
      {
      float dist = to - from;
      return from + dist * percent;
      }
    //---------------------------------------
    public static int Lerp(int from, int to, float percent)
      {
      float dist = to - from;
      // The int version computes in float and truncates toward zero: Lerp(0, 10, 0.25f) gives 2,
      // and Lerp(0, -10, 0.25f) gives -2.
      return (int)(from + dist * percent);
      }
    //---------------------------------------
    public static void Log(String s)
      {
      Console.WriteLine(s);
      }
    //---------------------------------------
    public static void ReflectObject(System.Object obj, String rules)
      {
      if (rules == null) return;
      Type type = obj.GetType();
      FieldInfo[] fields = type.GetFields();
      foreach (FieldInfo f in fields)
        {
        String name = f.Name.ToLower();
        object val = f.GetValue(obj);
        // A field matches when its lower-cased name appears anywhere in rules, so "col" also
        // matches "cols:7". Matching bool fields are set to true. Matching int fields take the
        // number after the colon in the word following " name"; for example, " cols:7 easy" sets
        // an int field Cols to 7 and a bool field Easy to true.
        if (rules.IndexOf(name) != -1)
          {
          if (val is bool)
            {
            bool bval = true;
            f.SetValue(obj, bval);
            }
          else if (val is int)
            {
            int ival;
            String[] parts = rules.Substring(rules.IndexOf(" " + name) + name.Length + 1)
                .Split(' ');
            String line = parts[0];
            String[] parts2 = line.Split(':');
            String valStr = parts2[1];
            // If the text after the colon is not a number, the field keeps its value.
            if (int.TryParse(valStr, out ival))
              f.SetValue(obj, ival);
            }
          }
        }
      }
    //---------------------------------------
    public static void PrintObject(System.Object obj)
      {
      Type type = obj.GetType();
      FieldInfo[] fields = type.GetFields();
      String str = "";
      foreach (FieldInfo f in fields)
        {
        String name = f.Name.ToLower();
        object val = f.GetValue(obj);
        // Collects each true bool field by name, and each int field not equal to -1 as name=value,
        // one per line.
        if (val is bool && ((bool)val) == true)
          {
          str += name;
          str += "\n";
          }
        if (val is int && ((int)val != -1))
          {
          str += name;
          str += "=" + val;
          str += "\n";
          }
        }
      }
    }
  }
