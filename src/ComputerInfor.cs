/*
 * Collects a snapshot of machine details once, in the constructor, and keeps them for later
 * reading. The constructor gets a CMachineManager pointer from Module1.yp, passes it to a fixed
 * series of Module1 calls, and stores each returned string in its own field. It also passes the
 * two disk lists to ReadDisks. The properties only read or replace those stored values and never
 * call Module1 again. Dispose does nothing beyond suppressing finalization.
 */
using System;
using System.Collections.Generic;

namespace quameVik.CoreFoundation
{
    public class ComputerInfor : IDisposable
    {
        private string cpuId;

        private string macAddress;

        private string ipAddress;

        private string mainBoardInfor;

        private string sysDiskSerial;

        private string systemUUID;

        private string systemDirectory;

        private string systemVersion;

        private string bootDisk;

        private string memoryChip;

        private string diskFileSystem;

        private string bios;

        private List<string> diskSerial;

        private List<string> diskType;

        /// <summary>
        /// The pointer from yp is the only state shared by the later calls, up to zu. The
        /// argument-free yq comes after zu.
        /// </summary>
        public unsafe ComputerInfor(string log_file_name)
        {
            CMachineManager* manager = Module1.yp();
            Module1.zv(manager, log_file_name);
            // This call and the matching one at the end each pass a label and the current local
            // time in a 24-hour "yyyy-MM-dd HH:mm:ss" format. They enclose every value read.
            Module1.zx(manager, "Begin to get computer information:", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            Module1.zt(manager);
            // The lists must exist before ReadDisks receives them. If nothing is added to them,
            // the properties return empty lists rather than null.
            diskSerial = new List<string>();
            diskType = new List<string>();
            // The calls run in the order written. If any of them throws, the later fields stay
            // null and zu and yq are never reached.
            cpuId = Module1.zf(manager);
            ipAddress = Module1.zg(manager);
            macAddress = Module1.zh(manager);
            mainBoardInfor = Module1.zi(manager);
            sysDiskSerial = Module1.zj(manager);
            systemUUID = Module1.zk(manager);
            systemDirectory = Module1.zl(manager);
            systemVersion = Module1.zm(manager);
            bootDisk = Module1.yx(manager);
            diskFileSystem = Module1.yw(manager);
            memoryChip = Module1.yz(manager);
            bios = Module1.yy(manager);
            Module1.ReadDisks(manager, diskSerial, diskType);
            Module1.zx(manager, "End to get:", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            Module1.zu(manager);
            Module1.yq();
        }

        /// <summary>
        /// Each setter stores its value as given, with no checks, so null or empty strings are
        /// kept.
        /// </summary>
        public string cpuid
        {
            get => cpuId;
            set
            {
                cpuId = value;
            }
        }

        public string MacAddress
        {
            get => macAddress;
            set
            {
                macAddress = value;
            }
        }

        public string IPAddress
        {
            get => ipAddress;
            set
            {
                ipAddress = value;
            }
        }

        public string MainBoardInfor
        {
            get => mainBoardInfor;
            set
            {
                mainBoardInfor = value;
            }
        }

        public string SysDiskSerial
        {
            get => sysDiskSerial;
            set
            {
                sysDiskSerial = value;
            }
        }

        public string SystemUUID
        {
            get => systemUUID;
            set
            {
                systemUUID = value;
            }
        }

        public string SystemDirectory
        {
            get => systemDirectory;
            set
            {
                systemDirectory = value;
            }
        }

        public string SystemVersion
        {
            get => systemVersion;
            set
            {
                systemVersion = value;
            }
        }

        public string BootDisk
        {
            get => bootDisk;
            set
            {
                bootDisk = value;
            }
        }

        public string MemoryChip
        {
            get => memoryChip;
            set
            {
                memoryChip = value;
            }
        }

        public string DiskFileSystem
        {
            get => diskFileSystem;
            set
            {
                diskFileSystem = value;
            }
        }

        public string Bios
        {
            get => bios;
            set
            {
                bios = value;
            }
        }

        /// <summary>
        /// The getter hands out the stored list itself, so a caller's Add or Clear changes this
        /// object's data. The setter replaces the list outright.
        /// </summary>
        public List<string> DiskSerial
        {
            get => diskSerial;
            set
            {
                diskSerial = value;
            }
        }

        public List<string> DiskType
        {
            get => diskType;
            set
            {
                diskType = value;
            }
        }

        /// <summary>
        /// The body is empty. Being virtual, a subclass can override it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Because Dispose(bool) is empty, calling this twice or more has no effect beyond
        /// SuppressFinalize.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
