/*
 * Builds the level editor's gear picker. On Awake it creates one list entry for each prefab
 * registered in GearFactory.instance.prefabs, filling the entry's Name and Description texts from
 * the static _gearInfos table, which is keyed by the prefab's name. A header button opens and
 * closes the list through listEnabled, which also switches the button's label between "-" and "+".
 * Clicking an entry closes the list, switches LevelCreator to the translate gizmo and starts
 * placing that gear by its factory id. The children GearList, Viewport, Content, GearListButton
 * and its Text must exist, because every Find result is used without a null check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.LevelCreator.Placement
{
    public class GearSelectPanelUI : MonoBehaviour
    {
        /// <summary>
        /// Instantiated once per gear in CreateGearItem. It must carry a Button component and
        /// children named Name and Description, each with a Text component.
        /// </summary>
        [Tooltip("列表中的每一项使用的预制体。")]
        public GameObject itemPrefab;

        /// <summary>
        /// Root node of the collapsible list; its active state is the open state that listEnabled
        /// reports.
        /// </summary>
        private Transform _gearList;
        /// <summary>
        /// Label of the header button, updated by listEnabled. It is assigned only at the end of
        /// Awake, so listEnabled must not be set before Awake has run.
        /// </summary>
        private Text _buttonText;

        /// <summary>
        /// Display strings for one gear: name is the title of the list entry and description is the
        /// line shown under it.
        /// </summary>
        private struct GearInfo
        {
            public string name;
            public string description;
        }

        /// <summary>
        /// Display text for each gear, keyed by the prefab's GameObject name. A prefab whose name
        /// has no entry here makes the lookup in CreateGearItem throw KeyNotFoundException, which
        /// Awake catches and logs. The keys must therefore match prefab names exactly, including
        /// suffixes such as _Blue or _4m.
        /// </summary>
        private static readonly Dictionary<string, GearInfo> _gearInfos = new Dictionary<string, GearInfo>
        {
            {
                "DirectionalAccelerator",
                new GearInfo()
                {
                    name = "定向加速器",
                    description = "对通过它的球体施加朝向装置前方的加速度。"
                }
            },
            {
                "Accelerator",
                new GearInfo()
                {
                    name = "加速器",
                    description = "对通过它的球体施加球体当前速度方向的加速度。"
                }
            },
            {
                "BirthPoint",
                new GearInfo()
                {
                    name = "出生点",
                    description = "球体出现的地方。"
                }
            },
            {
                "Destination",
                new GearInfo()
                {
                    name = "目的地",
                    description = "想要通关球体必须到达的地方。"
                }
            },
            {
                "Duplicator",
                new GearInfo()
                {
                    name = "复制器",
                    description = "能够在反弹球体的同时创造其副本。新球体将在撞击点的另一面出现，并保有原始球体撞击时的速度。"
                }
            },
            {
                "Emitter",
                new GearInfo()
                {
                    name = "发射器",
                    description = "将相撞的球体吸入并从其前方弹射出去。"
                }
            },
            {
                "Portal",
                new GearInfo()
                {
                    name = "传送门",
                    description = "能将球体传送到场景中的另一端。"
                }
            },
            {
                "Rebounder_Cubic",
                new GearInfo()
                {
                    name = "反弹器（方形）",
                    description = "在不损失任何速度的前提下将球体反弹。"
                }
            },
            {
                "Redirector",
                new GearInfo()
                {
                    name = "变向器",
                    description = "将与之相撞的球体按照玩家设置的方向弹射出去。"
                }
            },
            {
                "SlotMachine",
                new GearInfo()
                {
                    name = "老虎机",
                    description = "被球体相撞后随机产生三到五个球体。只能使用一次。"
                }
            },
            {
                "Stopper",
                new GearInfo()
                {
                    name = "停止器",
                    description = "让相遇的球体暂时停止下来，等待玩家再一次发射。"
                }
            },
            {
                "Domino",
                new GearInfo()
                {
                    name = "多米诺骨牌（单个）",
                    description = "单纯的物理体。"
                }
            },
            {
                "Dominos_2m",
                new GearInfo()
                {
                    name = "多米诺骨牌（两米）",
                    description = "由两个多米诺骨牌组成。"
                }
            },
            {
                "Dominos_4m",
                new GearInfo()
                {
                    name = "多米诺骨牌（四米）",
                    description = "由四个多米诺骨牌组成。"
                }
            },
            {
                "Portal_Blue",
                new GearInfo()
                {
                    name = "传送门（蓝）",
                    description = "能将球体传送至同色的其他传送门外。"
                }
            },
            {
                "Portal_Green",
                new GearInfo()
                {
                    name = "传送门（绿）",
                    description = "能将球体传送至同色的其他传送门外。"
                }
            },
            {
                "Portal_Red",
                new GearInfo()
                {
                    name = "传送门（红）",
                    description = "能将球体传送至同色的其他传送门外。"
                }
            },
            {
                "Portal_Yellow",
                new GearInfo()
                {
                    name = "传送门（黄）",
                    description = "能将球体传送至同色的其他传送门外。"
                }
            },
            {
                "Portal_Purple",
                new GearInfo()
                {
                    name = "传送门（紫）",
                    description = "能将球体传送至同色的其他传送门外。"
                }
            },
            {
                "Portal_Gray",
                new GearInfo()
                {
                    name = "传送门（灰）",
                    description = "能将球体传送至同色的其他传送门外。"
                }
            },
            {
                "SphereGenerator",
                new GearInfo()
                {
                    name = "球体生成器",
                    description = "能在装置位置生成额外球体，受到其他物体撞击时将球体射出。"
                }
            },
            {
                "Crystal",
                new GearInfo()
                {
                    name = "水晶",
                    description = "碰撞后能够获得的水晶。"
                }
            },
            {
                "SimpleCube_Black",
                new GearInfo()
                {
                    name = "简单方块（黑）",
                    description = "无任何特殊效果的方块。"
                }
            },
            {
                "SimpleCube_Blue",
                new GearInfo()
                {
                    name = "简单方块（蓝）",
                    description = "无任何特殊效果的方块。"
                }
            },
            {
                "SimpleCube_Green",
                new GearInfo()
                {
                    name = "简单方块（绿）",
                    description = "无任何特殊效果的方块。"
                }
            },
            {
                "SimpleCylinder_Black",
                new GearInfo()
                {
                    name = "简单圆柱体（黑）",
                    description = "无任何特殊效果的圆柱体。"
                }
            }
        };

        void Awake()
        {
            _gearList = transform.Find("GearList");
            // Entries are parented under GearList/Viewport/Content.
            var content = _gearList.Find("Viewport").Find("Content");
            foreach (var item in GearFactory.instance.prefabs)
            {
                // Each gear is built inside its own try block. A prefab that fails, for example
                // one missing from _gearInfos, is logged with its name, and the loop still goes on
                // to the remaining gears.
                try
                {
                    var gearItem = CreateGearItem(item.Key, item.Value);
                    // worldPositionStays is false, so the entry keeps the prefab's local position,
                    // rotation and scale relative to Content instead of being moved to keep its
                    // world placement.
                    gearItem.SetParent(content, false);
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format("Failed to load gear '{0}': ", item.Value.name) + e);
                }
            }

            var button = transform.Find("GearListButton").GetComponent<Button>();
            // The header button flips the list; the listEnabled setter also updates the +/- label.
            button.onClick.AddListener(() =>
            {
                listEnabled = !listEnabled;
            });

            _buttonText = button.transform.Find("Text").GetComponent<Text>();
        }

        /// <summary>
        /// Creates one entry for the gear with factory id id and returns it unparented; the caller
        /// parents it. The click handler captures id, so each entry starts placement of its own
        /// gear.
        /// </summary>
        Transform CreateGearItem(int id, GameObject prefab)
        {
            var itemInstance = UnityEngine.Object.Instantiate(itemPrefab).transform;
            var info = _gearInfos[prefab.name];
            itemInstance.Find("Name").GetComponent<Text>().text = info.name;
            itemInstance.Find("Description").GetComponent<Text>().text = info.description;

            var button = itemInstance.GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                listEnabled = false;
                var creator = LevelCreator.instance;
                creator.ActivateGizmo<Gizmos.TranslateGizmo>();
                creator.StartPlacement(id);
            });
            return itemInstance;
        }

        /// <summary>
        /// True while the GearList node is active, read through activeSelf, so an inactive parent
        /// is not taken into account. Setting it shows or hides the list and sets the button label
        /// to "-" when open and "+" when closed.
        /// </summary>
        public bool listEnabled
        {
            get
            {
                return _gearList.gameObject.activeSelf;
            }
            set
            {
                _gearList.gameObject.SetActive(value);
                _buttonText.text = value ? "-" : "+";
            }
        }
    }
}
