/*
 * Maps sprite names to sprites in an atlas component. The lookup dictionary is built on the first
 * call that finds it empty, by pairing the two public lists index by index. Later calls are served
 * from that dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevia {
    public class VAtlas : MonoBehaviour {
        public List<string> spriteNameList = new List<string>();
        public List<Sprite> spriteList = new List<Sprite>();
        private Dictionary<string, Sprite> _name2sprite_dict = new Dictionary<string, Sprite>();

        /// <summary>
        /// 由于图集在大量数据情况下存在检索效率问题,这里帮它强化下检索效率 
        /// </summary>
        /// <param name="name">Sprite名称</param>
        /// <returns>Sprite对象</returns>
        public Sprite GetSpriteByName(string name) {
            // A null or empty name returns null before the dictionary is built.
            if(string.IsNullOrEmpty(name)) return null;
            if(_name2sprite_dict.Count == 0) {
                for(int i = 0,iMax = spriteNameList.Count; i < iMax; i++) {
                    if(spriteList.Count > i) {
                        // When a name appears twice, the first sprite is kept and an error is
                        // logged.
                        if(_name2sprite_dict.ContainsKey(spriteNameList[i])) {
                            Debug.LogError("资源异常,同名资源?");
                        } else {
                            _name2sprite_dict.Add(spriteNameList[i],spriteList[i]);
                        }
                    } else {
                        // A name with no sprite at the same index is logged and skipped.
                        Debug.LogError("图籍异常?");
                    }
                }
            }
            Sprite ret = null;
            // A missing name logs a warning naming this GameObject and returns null.
            if(!_name2sprite_dict.TryGetValue(name, out ret)) {
                Debug.LogWarning(this.gameObject.name + " 图集不包含[Sprite]" + name);
            }
            return ret;
        }
    }
}
