/*
 * A single JSON password block: the target DataBlockId, either its own KeyList or a KeyRef to
 * another block's keys, and an enabled flag.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace selledex.ComplicatedPassword.DataDefinition
{
    public class PasswordConfig
    {
        public uint DataBlockId { get; set; } = 84;
        public List<string> KeyList { get; set; }
        public uint KeyRef { get; set; }
        public bool internalEnabled { get; set; }
    }
}
