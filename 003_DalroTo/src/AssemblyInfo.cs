using DalroTo.FailOver.MMC;
using System;
using System.Security.Permissions;

[assembly: CLSCompliant(false)]
