/*
 * Collects details of this Linux machine from CPUID, files under /sys, /proc and /etc, and .NET
 * APIs, and keeps per-thread state in a zeroed native block. The block holds GCHandles to a log
 * file name and a chosen network adapter. yp allocates the block for the calling thread, zv sets
 * the log name that zx appends to, and zt picks the adapter that zg and zh read. zu releases the
 * adapter and yq frees the log handle and the block. Hold and Held convert between objects and the
 * handle pointers stored in the block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Intrinsics.X86;

namespace quameVik.CoreFoundation
{
    /// <summary>
    /// The reader's state in native memory: GCHandles to the log file name and to the picked
    /// network adapter, zero when unset.
    /// </summary>
    internal struct CMachineManager
    {
        /// <summary>
        /// Set by zv and read by zx, so zv has to run before zx.
        /// </summary>
        public IntPtr logFile;

        /// <summary>
        /// Set by zt and cleared by zu; while it is zero, zg and zh return "".
        /// </summary>
        public IntPtr adapter;
    }

    /// <summary>
    /// Reads this Linux machine's details for ComputerInfor. A read whose source is missing gives "".
    /// </summary>
    internal static unsafe class Module1
    {
        private const string dmi = "/sys/class/dmi/id/";

        /// <summary>
        /// Each thread has its own pointer, so a block made on one thread is not seen by any other
        /// thread.
        /// </summary>
        [ThreadStatic]
        private static CMachineManager* instance;

        public static CMachineManager* yp()
        {
            if (instance == null)
            {
                // Zeroed memory makes both slots start as IntPtr.Zero, which Hold and Held treat
                // as unset.
                instance = (CMachineManager*)NativeMemory.AllocZeroed((nuint)sizeof(CMachineManager));
            }
            return instance;
        }

        public static void yq()
        {
            // The log handle is freed before the block that stores it; resetting instance lets a
            // later yp on this thread allocate a new block.
            Hold(ref instance->logFile, null);
            NativeMemory.Free(instance);
            instance = null;
        }

        public static void zv(CMachineManager* m, string log_file_name) => Hold(ref m->logFile, log_file_name);

        public static void zx(CMachineManager* m, string text, string time)
        {
            // Appends one line, "text time", creating the file if needed; a missing folder throws
            // DirectoryNotFoundException.
            File.AppendAllText(Held<string>(m->logFile), text + " " + time + Environment.NewLine);
        }

        public static void zt(CMachineManager* m)
        {
            // Takes the first interface that is up and not loopback; with none, the slot stays
            // zero.
            Hold(ref m->adapter, NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(
                n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback));
        }

        public static void zu(CMachineManager* m) => Hold(ref m->adapter, null);

        public static string zf(CMachineManager* m)
        {
            // On x86, CPUID leaf 1 gives 16 hex digits, EDX's feature flags before EAX's processor
            // signature; elsewhere it returns the midr_el1 text, or "".
            if (X86Base.IsSupported)
            {
                (int eax, int ebx, int ecx, int edx) = X86Base.CpuId(1, 0);
                return edx.ToString("X8") + eax.ToString("X8");
            }
            return Read("/sys/devices/system/cpu/cpu0/regs/identification/midr_el1");
        }

        public static string zg(CMachineManager* m)
        {
            NetworkInterface adapter = Held<NetworkInterface>(m->adapter);
            // First IPv4 unicast address of the held adapter; "" with no adapter or no IPv4
            // address.
            return adapter?.GetIPProperties().UnicastAddresses
                .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString() ?? "";
        }

        public static string zh(CMachineManager* m)
        {
            NetworkInterface adapter = Held<NetworkInterface>(m->adapter);
            // Bytes 0x0A, 0x1B become "0A:1B".
            return adapter == null ? "" : string.Join(":", adapter.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// Trim drops the joining space when a part is missing, so two missing files give "".
        /// </summary>
        public static string zi(CMachineManager* m) => (Read(dmi + "board_vendor") + " " + Read(dmi + "board_name")).Trim();

        /// <summary>
        /// The root device "/dev/sda1" becomes "sda1", whose serial file is read.
        /// </summary>
        public static string zj(CMachineManager* m) => Read("/sys/class/block/" + Path.GetFileName(yx(m)) + "/serial");

        public static string zk(CMachineManager* m) => Read("/etc/machine-id");

        public static string zl(CMachineManager* m) => Environment.SystemDirectory;

        public static string zm(CMachineManager* m) => Environment.OSVersion.VersionString;

        public static string yx(CMachineManager* m) => RootMount(0);

        public static string yw(CMachineManager* m) => RootMount(2);

        /// <summary>
        /// Integer division drops the remainder: 3,000,000,000 bytes gives "2861 MB".
        /// </summary>
        public static string yz(CMachineManager* m) => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024) + " MB";

        public static string yy(CMachineManager* m) => (Read(dmi + "bios_vendor") + " " + Read(dmi + "bios_version")).Trim();

        /// <summary>
        /// Adds each disk's serial and its type, SSD or HDD.
        /// </summary>
        public static void ReadDisks(CMachineManager* m, List<string> serials, List<string> types)
        {
            // Both lists grow together, so the same index names one disk; any rotational value but
            // "0", including "", counts as HDD.
            foreach (string disk in Directory.GetDirectories("/sys/block").Where(d => Directory.Exists(d + "/device")))
            {
                serials.Add(Read(disk + "/serial"));
                types.Add(Read(disk + "/queue/rotational") == "0" ? "SSD" : "HDD");
            }
        }

        /// <summary>
        /// A field of the last /proc/mounts line mounted at "/".
        /// </summary>
        private static string RootMount(int field)
        {
            // Field 0 is the device and field 2 the filesystem type; Length > 2 keeps both indexes
            // valid. With no line for "/", the result is "".
            string[] fields = File.ReadLines("/proc/mounts").Select(l => l.Split(' ')).LastOrDefault(f => f.Length > 2 && f[1] == "/");
            return fields?[field] ?? "";
        }

        private static string Read(string path) => File.Exists(path) ? File.ReadAllText(path).Trim() : "";

        /// <summary>
        /// Freeing the old handle first means replacing or clearing a slot leaves no handle
        /// allocated.
        /// </summary>
        private static void Hold(ref IntPtr slot, object value)
        {
            if (slot != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(slot).Free();
            }
            slot = value == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(value));
        }

        private static T Held<T>(IntPtr slot) where T : class => slot == IntPtr.Zero ? null : (T)GCHandle.FromIntPtr(slot).Target;
    }
}
