/*
 * Plain data holder for an email, a password and a Pid.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    public class CDeleteServerInfo
    {
        public String Email { get; set; }
        public String Password { get; set; }
        public int Pid { get; set; }
    }
}
