using System.Runtime.InteropServices;

// Keys the single-instance mutex in Program.Main.
[assembly: Guid("f83430dd-a97f-4836-b356-31f0279c20aa")]
