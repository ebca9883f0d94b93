/*
 * Once the password config file is loaded, enabled blocks are copied into
 * ComplicatedPasswordHook.LevelArr, keyed by each block's DataBlockId.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Warp.Eltavan.Tweaker.DataTransfer;

namespace selledex.ComplicatedPassword
{
    public class Configs
    {
        public static PasswordConfig PasswordConfig { get; set; }
    }
    public class PasswordConfig : ConfigBaseMultiple<DataDefinition.PasswordConfig>
    {
        public override void OnConfigLoaded()
        {
            var LevelArr = ComplicatedPasswordHook.LevelArr;
            foreach (var block in Config)
            {
                // Disabled blocks are skipped. An id already in LevelArr is never overwritten, so
                // a later duplicate in the file is ignored.
                if (block.internalEnabled && !LevelArr.ContainsKey(block.DataBlockId))
                {
                    // A nonzero KeyRef shares the array already stored under that id, which must
                    // be added first. Otherwise nothing is stored for this block.
                    if (block.KeyRef != 0)
                    {
                        if (LevelArr.ContainsKey(block.KeyRef))
                            LevelArr[block.DataBlockId] = LevelArr[block.KeyRef];
                    }
                    else
                        LevelArr[block.DataBlockId] = block.KeyList.ToArray();
                }
            }
        }
    }
}
