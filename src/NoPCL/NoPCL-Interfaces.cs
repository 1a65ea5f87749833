/*
 * Declares the parameterless void callback that INoPCL timers and threads run.
 */
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Web;

namespace NoPCL;

public delegate void SimpleEventHandler();
