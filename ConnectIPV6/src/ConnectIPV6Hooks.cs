/*
 * Replaces the game's terminal uplink addresses with random IPv6-style strings and changes how
 * uplink passwords are checked. Postfix_Generate overwrites every entry of SerialGenerator.m_ips
 * after the game fills it. Before an uplink command is sent, WantToSendTerminalCommand_Prefix
 * replaces the typed first parameter with a shortened SHA-256 hex digest of itself. On the
 * interpreter side, TerminalUplinkConnect_Prefix hashes the terminal's real uplink IP the same way
 * and passes the original method either that IP or a masked string. Prefix_ParseInput takes over
 * the terminal's keyboard handling entirely.
 */
using LevelGeneration.Builder;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace selledex.ConnectIPV6
{
    public static class ConnectIPV6Hooks
    {
        public static void Postfix_Generate() 
        {
            // One builder serves every address, and the Clear at the top of each pass keeps the
            // previous address from carrying into the next one.
            StringBuilder stringBuilder = new StringBuilder();
            for (int k = 0; k < SerialGenerator.m_ips.Length; k++)
            {
                stringBuilder.Clear();
                // Eight groups are joined by colons, each printed as uppercase hex without leading
                // zeros. For example, draws of 4660 and 255 begin the address as "1234:FF".
                for (int j = 0; j < 8; j++)
                {
                    int num = SessionSeedRandom.Range(0, 65535, "NO_TAG");
                    if (j != 0)
                    {
                        stringBuilder.Append(":");
                    }
                    stringBuilder.Append(string.Format("{0:X}", num));
                }
                SerialGenerator.m_ips[k] = stringBuilder.ToString();
            }
        }
        /// <summary>
        /// Harmony prefix that reimplements ParseInput. Every path returns false, so the game's own
        /// ParseInput never runs. It handles command-buffer stepping, caret movement, delete, Tab
        /// autocomplete and typed characters.
        /// </summary>
        public static bool Prefix_ParseInput(LevelGeneration.LG_TERM_PlayerInteracting __instance)
        {
            // Secondary and Foward step the command buffer in opposite directions (true versus
            // false). Each resets the caret offset to 0, the end of the recalled line.
            if (__instance.m_allowStepBuffer && InputMapper.GetButtonDown.Invoke(InputAction.Secondary, eFocusState.ComputerTerminal))
            {
                __instance.m_terminal.m_sound.Post(AK.EVENTS.TERMINAL_INPUT_1ST_PERSON, true);
                __instance.m_terminal.m_currentLine = __instance.m_terminal.m_command.StepBuffer(true);
                __instance.m_terminal.m_caretBlinkOffsetFromEnd = 0;
            }
            else
            {
                if (__instance.m_allowStepBuffer && InputMapper.GetButtonDown.Invoke(InputAction.Foward, eFocusState.ComputerTerminal))
                {
                    __instance.m_terminal.m_sound.Post(AK.EVENTS.TERMINAL_INPUT_1ST_PERSON, true);
                    __instance.m_terminal.m_currentLine = __instance.m_terminal.m_command.StepBuffer(false);
                    __instance.m_terminal.m_caretBlinkOffsetFromEnd = 0;
                }
            }
            if (__instance.m_allowMoveCaretLeftRight && InputMapper.GetButtonDown.Invoke(InputAction.MoveLeft, eFocusState.ComputerTerminal))
            {
                __instance.m_terminal.m_sound.Post(AK.EVENTS.TERMINAL_INPUT_1ST_PERSON, true);
                // The caret is a non-positive offset from the end of the line: 0 sits after the
                // last character and -Length before the first. On a 5-character line, MoveLeft
                // takes 0 to -1, and at -5 the offset stays at -5.
                __instance.m_terminal.m_caretBlinkOffsetFromEnd = Mathf.Clamp(__instance.m_terminal.m_caretBlinkOffsetFromEnd - 1, -__instance.m_terminal.m_currentLine.Length, 0);
            }
            else
            {
                if (__instance.m_allowMoveCaretLeftRight && InputMapper.GetButtonDown.Invoke(InputAction.MoveRight, eFocusState.ComputerTerminal))
                {
                    __instance.m_terminal.m_sound.Post(AK.EVENTS.TERMINAL_INPUT_1ST_PERSON, true);
                    __instance.m_terminal.m_caretBlinkOffsetFromEnd = Mathf.Clamp(__instance.m_terminal.m_caretBlinkOffsetFromEnd + 1, -__instance.m_terminal.m_currentLine.Length, 0);
                }
                else
                {
                    bool isDeleteDown = InputMapper.GetButtonDown.Invoke(InputAction.MoveDelete, eFocusState.ComputerTerminal);
                    // caretInLine is true only when the line is non-empty and the caret sits
                    // before its end.
                    bool caretInLine = __instance.m_terminal.m_currentLine.Length > 0 && __instance.m_terminal.m_caretBlinkOffsetFromEnd < 0;
                    // This converts the offset into a string position. With length 5 and offset
                    // -2, the index is 3.
                    int caretIndex = __instance.m_terminal.m_currentLine.Length + __instance.m_terminal.m_caretBlinkOffsetFromEnd;
                    int length = __instance.m_terminal.m_currentLine.Length;
                    if (caretIndex >= 0 && isDeleteDown && length > 0)
                    {
                        // At offset 0 the index equals Length, one past the last character.
                        // Pulling it back to Length-1 makes Remove delete the last character
                        // instead of going out of range. For example, "abc" at offset 0 gives
                        // index 3, reduced to 2, which removes 'c'.
                        if (caretIndex >= __instance.m_terminal.m_currentLine.Length)
                        {
                            caretIndex = Mathf.Max(0, __instance.m_terminal.m_currentLine.Length - 1);
                        }
                        __instance.m_terminal.m_currentLine = __instance.m_terminal.m_currentLine.Remove(caretIndex, 1);
                        // The offset moves one step toward the end, clamped against the old
                        // length. For "abcd" at offset -2, index 2 removes 'c' to give "abd", and
                        // the offset becomes -1, still just before 'd'.
                        __instance.m_terminal.m_caretBlinkOffsetFromEnd = Mathf.Clamp(__instance.m_terminal.m_caretBlinkOffsetFromEnd + 1, -length, 0);
                    }
                    // Tab is read directly from Unity's Input, not through InputMapper. If
                    // autocomplete finds nothing, the method returns with the line unchanged.
                    if (__instance.m_allowAutoComplete && Input.GetKeyDown(KeyCode.Tab))
                    {
                        string line = "";
                        if (!__instance.m_terminal.m_command.TryUpdateLineForAutoComplete(__instance.m_terminal.m_currentLine, ref line))
                        {
                            return false;
                        }
                        __instance.m_terminal.m_currentLine = line;
                        __instance.m_terminal.m_sound.Post(AK.EVENTS.TERMINAL_AUTO_COMPLETE, true);
                    }
                    else
                    {
                        string inputString = "";
                        // Typed text is taken only while the terminal has focus and is not paused
                        // waiting for a key. Otherwise the loop below receives an empty string.
                        if (!__instance.m_terminal.IsWaitingForAnyKeyInLinePause && FocusStateManager.CurrentState == eFocusState.ComputerTerminal)
                        {
                            inputString = Input.inputString;
                        }
                        foreach (char c in inputString)
                        {
                            char back = '\b';
                            char newLineChar = '\r';
                            // A forbidden character ends processing for the whole frame, so any
                            // characters after it in inputString are dropped as well.
                            for (int i = 0; i < __instance.m_forbiddenChars.Length; i++)
                            {
                                if (c.Equals((char)__instance.m_forbiddenChars[i]))
                                {
                                    return false;
                                }
                            }
                            // Unity reports backspace and Enter in inputString as '\b' and '\r'.
                            // Backspace is passed on only when the line length measured before the
                            // loop is above zero.
                            if (c.Equals(back))
                            {
                                if (length > 0)
                                {
                                    __instance.OnBack(caretInLine, caretIndex, length);
                                }
                            }
                            else
                            {
                                if (c.Equals(newLineChar))
                                {
                                    __instance.OnReturn();
                                }
                                else
                                {
                                    // Other characters go to OnRegularInput at the caret position
                                    // computed before the loop, after the key sound is played.
                                    if (length < 99999)
                                    {
                                        __instance.m_terminal.m_sound.Post(AK.EVENTS.TERMINAL_INPUT_1ST_PERSON, true);
                                        __instance.OnRegularInput(caretInLine, caretIndex, c);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the SHA-256 of the UTF-8 bytes of text plus salt. BitConverter formats the 32
        /// bytes as "AB-CD-…", and removing the dashes leaves 64 uppercase hex characters. A null
        /// or empty text returns an empty string.
        /// </summary>
        private static string HashString(string text, string salt = "")
        {
            if (String.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            // Uses SHA256 to create the hash
            using (var sha = new System.Security.Cryptography.SHA256Managed())
            {
                // Convert the string to a byte array first, to be processed
                byte[] textBytes = System.Text.Encoding.UTF8.GetBytes(text + salt);
                byte[] hashBytes = sha.ComputeHash(textBytes);

                // Convert back to a string, removing the '-' that BitConverter adds
                string hash = BitConverter
                    .ToString(hashBytes)
                    .Replace("-", String.Empty);

                return hash;
            }
        }

        /// <summary>
        /// Runs before an uplink command is sent. For both uplink variants, param1 (passed by ref)
        /// becomes the first 24 uppercase hex characters of its own hash, and other commands pass
        /// through unchanged. Because the prefix returns void, the original method always runs
        /// afterwards.
        /// </summary>
        public static void WantToSendTerminalCommand_Prefix(UInt32 terminalID, LevelGeneration.TERM_Command command, string inputString, ref string param1, string param2)
        {
            if (command == LevelGeneration.TERM_Command.TestUplink || command == LevelGeneration.TERM_Command.CorruptedTestUplink)
            {
                string hashedPassword = HashString(param1, "");
                // Math.Min handles the empty result from HashString, where Substring(0, 24) would
                // throw.
                hashedPassword = hashedPassword.Substring(0, Math.Min(24, hashedPassword.Length));
                param1 = hashedPassword;
                Logger.Log("Hashed Password:" + param2);
            }
        }

        /// <summary>
        /// Shared by the normal and corrupted uplink connect. It rebuilds the expected 24-character
        /// digest from the terminal's uplink IP and compares it with the incoming param1. On a
        /// match, param1 becomes the real IP, so the original method receives the address;
        /// otherwise it receives a fixed string of asterisks.
        /// </summary>
        public static void TerminalUplinkConnect_Prefix(LevelGeneration.LG_ComputerTerminalCommandInterpreter __instance, ref string param1, string param2)
        {
            string hashedPassword = HashString(__instance.m_terminal.UplinkPuzzle.TerminalUplinkIP, "");
            // Lowercased before comparing, because parameters reach the interpreter in lower case.
            hashedPassword = hashedPassword.Substring(0, Math.Min(24, hashedPassword.Length)).ToLower();
            Logger.Log("Expected Password:" + hashedPassword);
            // This is an exact, case-sensitive comparison, so the digest must match character for
            // character.
            if (hashedPassword == param1)
            {
                param1 = __instance.m_terminal.UplinkPuzzle.TerminalUplinkIP;
            }
            else
            {		
                param1 = "**********";
            }
        }
    }
}
