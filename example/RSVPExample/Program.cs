using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using RSVP;

namespace RSVPExample
{
    /// <summary>
    /// Calls the RSVPJson method named by the first argument with the other arguments, converted to
    /// the method's parameter types, and prints what it returns.
    /// Example: dotnet run --project example/RSVPExample -- GetRSVPSchedule 1 0
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            RSVPJson ocRSVP = new RSVPJson();
            MethodInfo ocMethod = typeof(RSVPJson).GetMethods().First(m => m.Name == args[0] && m.GetParameters().Length == args.Length - 1);
            object[] vValues = ocMethod.GetParameters().Select((p, i) => Convert.ChangeType(args[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            Console.WriteLine(ocMethod.Invoke(ocRSVP, vValues));
        }
    }
}
