/*
 * Declares the contract for an FTP client connection: the connection settings read back as
 * properties, directory listing and navigation, file transfer and file management commands, and
 * send and receive events. Most commands return an IFTP, so calls such as Connect and Login can be
 * written as a chain, and because it extends IDisposable a caller can release the connection with
 * a using block.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BRASATEC.ZaldeVia
{
    internal interface IFTP : IDisposable
    {
        bool Connected { get; }
        string Username { get; }
        string Password { get; }
        string Hostname { get; }
        string Port { get; }
        bool Passive { get; }
        bool Explicit { get; }
        string LowerPort { get; }
        string HigherPort { get; }
        EFtpConnection.Enum Type { get; }

        // Features
        // 
        string System { get; }
        int ListeningPort { get; }

        // Chmod bookkeeping to suppress dialogs
        // 
        bool ChmodFailure { get; set; }
        bool ChmodNotImplemented { get; }

        // Events
        // 
        event SendEventHandler SendEvent;
        event ReceiveEventHandler ReceiveEvent;

        IFTP Connect();
        IFTP Login();

        // Directory commands
        // 
        List<string> Stat(string path = "");
        List<string> Ls(string path = "");
        List<string> NList(string path = "");
        string Pwd();
        void Cwd(string strpath);

        // File stuff
        // 
        IFTP Put(string localfilename, string remotefilename);
        IFTP Put(Stream localstream, string remotefilename);
        IFTP Get(string remotefilename, string localfilename);
        IFTP Get(string remotefilename, Stream localstream);
        IFTP Chmod(string permissions, string filename, bool bIgnoreFailure);
        IFTP MakeDirectory(string directory);
        IFTP RemoveDirectory(string directory);
        IFTP Delete(string path);
        IFTP Move(string oldfile, string newfile);
        IFTP Ping();

        // Misc
        // 
        void Quit();
    }

    /// <summary>
    /// Handles data received from an FTP connection.
    /// </summary>
    public delegate void ReceiveEventHandler(object sender, ReceiveEventArgs e);
}
