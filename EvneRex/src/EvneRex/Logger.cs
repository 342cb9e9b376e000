/*
 * Process-wide logger that writes every message to the Android debug log and, when enabled, also
 * keeps a copy in an in-memory ConcurentDebugLog. Which messages are kept is decided by
 * DebugLogOptions, an integer mask of DebugOptions flags, together with IsDebugLogAllowed (tied to
 * the Active flag) and IsDebugLogActive. StartLog turns the free-text SupportOptions into flags
 * and starts capture, StopLog clears the mask and both switches, and DebugLogOptionsString renders
 * the mask back into the same words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using EvneRex;
using Veltelio;
using Android.Util;

namespace EvneRex
{
    public class Logger: IConnectionStateRepository
    {
        #region Singleton implementation
        private static readonly object SyncRoot = new object();

        /// <summary>
        /// Created on first access; the second null check inside the lock stops two racing threads
        /// from each constructing an instance.
        /// </summary>
        private static Logger _instance = null;
        public static Logger Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (_instance == null)
                            _instance = new Logger();
                    }
                }
                return _instance;
            }
        }
        #endregion
        public ConcurentDebugLog DebugLog { get; private set; }

        public int DebugLogOptions { get; private set; }

        public bool IsDebugLogActive { get; private set; }

        public bool IsDebugLogAllowed { get; private set; }

        public string SupportMessage { get; set; }

        public string SupportSubject { get; set; }

        public string SupportOptions { get; set; }

        /// <summary>
        /// A new instance has a zero mask, so the allowance and SupportOptions are both derived
        /// from that empty mask.
        /// </summary>
        public Logger()
        {
            DebugLog = new ConcurentDebugLog();
            IsDebugLogAllowed = IsDebugBitSet(DebugOptions.Active);
            SupportOptions = DebugLogOptionsString;
        }

        /// <summary>
        /// Sets a flag only if it is clear and reports whether it changed, since SetDebugBit would
        /// turn an already-set flag off.
        /// </summary>
        private bool SetDebugLog(DebugOptions option)
        {
            if (!IsDebugBitSet(option))
            {
                SetDebugBit(option);
                return true;
            }
            return false;
        }

        public bool IsLogAllowed()
        {
            return IsDebugLogAllowed;
        }

        /// <summary>
        /// Always echoes to the Android log tagged with the option name; the buffered copy needs
        /// logging allowed, active and all bits of bitKind set, and gets a UTC timestamp prefix
        /// except for Cmd messages.
        /// </summary>
        public void AddMessage(string message, DebugOptions bitKind)
        {
            Log.Debug(bitKind.ToString(), message);
            if (IsDebugLogAllowed && IsDebugLogActive && IsDebugBitSet(bitKind))
                DebugLog.Add((bitKind != DebugOptions.Cmd ? DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " : "") + message);
        }

        public void ClearRepo()
        {
            DebugLog.Clear();
        }

        public void UploadMessages()
        {
        }

        public static void Debug(string message, DebugOptions type = DebugOptions.App)
        {
            Instance.AddMessage(message, type);
        }

        /// <summary>
        /// Clears support texts and buffered messages but leaves the mask and the allowed and
        /// active switches untouched.
        /// </summary>
        public void Clear()
        {
            SupportMessage = null;
            SupportSubject = null;
            SupportOptions = null;
            ClearRepo();
        }

        /// <summary>
        /// True only when every bit of the argument is set; with Cmd and Api set but not Sip, Cmd |
        /// Api | Sip gives false.
        /// </summary>
        public bool IsDebugBitSet(DebugOptions bit)
        {
            return (DebugLogOptions & (int)bit) == (int)bit;
        }

        /// <summary>
        /// Clears the flag only if set; passing Active also disallows logging even when the flag
        /// was already clear.
        /// </summary>
        public void ResetDebugBit(DebugOptions bit)
        {
            if (IsDebugBitSet(bit))
            {
                DebugLogOptions ^= (int)bit;
            }
            if (bit == DebugOptions.Active)
                IsDebugLogAllowed = false;
        }

        /// <summary>
        /// Flips the flag, so calling it on a set flag clears it; passing Active still marks
        /// logging allowed.
        /// </summary>
        public void SetDebugBit(DebugOptions bit)
        {
            if (IsDebugBitSet(bit))
            {
                DebugLogOptions ^= (int)bit;
            }
            else
            {
                DebugLogOptions |= (int)bit;
            }
            if (bit == DebugOptions.Active)
                IsDebugLogAllowed = true;
        }

        public void ActivateLog()
        {
            IsDebugLogActive = true;
        }

        public void DeactivateLog()
        {
            IsDebugLogActive = false;
        }

        /// <summary>
        /// Live outranks everything and all five channel flags together read as deep; otherwise
        /// names follow in fixed order and the leading space is removed, so Api plus Sip gives "api
        /// sip".
        /// </summary>
        public string DebugLogOptionsString
        {
            get
            {
                var str = new StringBuilder();
                if (IsDebugBitSet(DebugOptions.Live))
                {
                    str.Append(" live");
                }
                else if(IsDebugBitSet(DebugOptions.Cmd | DebugOptions.Api | DebugOptions.Sip | DebugOptions.Socket | DebugOptions.App))
                {
                    str.Append(" deep");
                }
                else
                {
                    if (IsDebugBitSet(DebugOptions.Cmd))
                    {
                        str.Append(" cmd");
                    }
                    if (IsDebugBitSet(DebugOptions.Api))
                    {
                        str.Append(" api");
                    }
                    if (IsDebugBitSet(DebugOptions.Socket))
                    {
                        str.Append(" socket");
                    }
                    if (IsDebugBitSet(DebugOptions.Sip))
                    {
                        str.Append(" sip");
                    }
                    if (IsDebugBitSet(DebugOptions.App))
                    {
                        str.Append(" app");
                    }
                }
                if (str.Length > 0)
                {
                    str.Remove(0, 1);
                }
                return str.ToString();
            }
        }

        /// <summary>
        /// Capture is activated and allowed before flags are added; an empty SupportOptions falls
        /// back to Cmd only.
        /// </summary>
        public void StartLog()
        {
            ActivateLog();
            SetDebugLog(DebugOptions.Active);
            if (string.IsNullOrEmpty(SupportOptions))
            {
                SetDebugLog(DebugOptions.Cmd);
            }
            else
            {
                // Lowercases, strips everything but letters and spaces, and splits on spaces, so
                // "Api, SIP!" becomes api and sip; unknown words are ignored.
                var options = Regex.Replace(SupportOptions.ToLower(), "[^a-z ]*", match => "").Split(" ", StringSplitOptions.RemoveEmptyEntries);
                foreach (var option in options)
                {
                    switch (option)
                    {
                        case "live":
                            SetDebugLog(DebugOptions.Live);
                            SetDebugLog(DebugOptions.Cmd);
                            break;
                        case "cmd":
                            SetDebugLog(DebugOptions.Cmd);
                            break;
                        case "api":
                            SetDebugLog(DebugOptions.Api);
                            break;
                        case "socket":
                            SetDebugLog(DebugOptions.Socket);
                            break;
                        case "sip":
                            SetDebugLog(DebugOptions.Sip);
                            break;
                        case "app":
                            SetDebugLog(DebugOptions.App);
                            break;
                        case "deep":
                            SetDebugLog(DebugOptions.Cmd);
                            SetDebugLog(DebugOptions.Api);
                            SetDebugLog(DebugOptions.Socket);
                            SetDebugLog(DebugOptions.Sip);
                            SetDebugLog(DebugOptions.App);
                            break;
                    }
                }

            }

            // The buffer restarts with the raw SupportOptions text, without timestamp, as its
            // first entry.
            DebugLog.Clear();
            DebugLog.Add(SupportOptions);
        }

        /// <summary>
        /// Buffered messages are kept; Clear or ClearRepo empties them.
        /// </summary>
        public void StopLog()
        {
            DebugLogOptions = 0;
            IsDebugLogActive = false;
            IsDebugLogAllowed = false;
        }
    }
}
