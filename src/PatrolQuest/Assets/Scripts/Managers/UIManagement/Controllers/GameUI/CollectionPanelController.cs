/*
 * Runs the collection task's item panel. On Start it hides itself unless the selected task is a
 * Collection task; otherwise it subscribes to TasksManager.OnCollectedItems and shuffles the
 * children of the item pack named by the task into the icon slots, half transparent. Each
 * collected-items event flies a copy of the item's sprite into its slot, makes the slot item
 * opaque, then asks TasksManager for the final minigame window. The items array, the slots in
 * icons and baseScale are shared between Initialise and CollectedItems, so Start must run before
 * any event arrives.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityDI;
using UnityDI.SceneObjectBinding;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using UniRx;
using System;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI
{
    public class CollectionPanelController : ExtendedSceneObject
    {
        [SerializeField] Image[] icons;

        [SerializeField] Image crystalAnimate;

        /// <summary>
        /// Counter used only by the TestAnimation context menu to play items 1, 2, 3 and so on.
        /// </summary>
        int testItemCount;

        /// <summary>
        /// Shuffled pack children; items[i] ends up parented under icons[i], so index i links a
        /// sprite to its slot.
        /// </summary>
        Transform[] items;

        /// <summary>
        /// Scale of crystalAnimate captured once in Start; every animation grows back to it and
        /// resets to it.
        /// </summary>
        Vector3 baseScale;

        [Dependency] public TasksManager TasksManager { private get; set; }

        void Start()
        {
            // When the task is not a Collection task, the panel and the flying image are hidden
            // and no subscription is made.
            if (TasksManager.SelectedTask.Type != TaskType.Collection)
            {
                gameObject.SetActive(false);
                crystalAnimate.gameObject.SetActive(false);
                return;
            }

            crystalAnimate.gameObject.SetActive(false);

            TasksManager.OnCollectedItems += CollectedItems;

            // Captured before any animation runs, because CollectedItems temporarily shrinks the
            // transform.
            baseScale = crystalAnimate.transform.localScale;

            Initialise();
        }

        /// <summary>
        /// Collects every direct child of the pack and returns them in random order.
        /// </summary>
        Transform[] GetItems(Transform currentIconPack)
        {
            List<Transform> realItems = new List<Transform>();

            for (int i = 0; i < currentIconPack.transform.childCount; i++)
            {
                realItems.Add(currentIconPack.transform.GetChild(i));
            }

            Debug.Log(realItems.Count);
            foreach (var item in realItems)
            {
                Debug.Log(item.name);
            }

            List<Transform> result = new List<Transform>();

            var count = realItems.Count;
            for (int i = 0; i < count; i++)
            {
                // Random.Range with ints excludes its upper bound, so the pick is always a valid
                // index; drawing without replacement, three children give picks from 0..2, then
                // 0..1, then 0..0.
                var choice = UnityEngine.Random.Range(0, realItems.Count);
                result.Add(realItems[choice]);
                realItems.Remove(realItems[choice]);
            }

            Debug.Log(result.Count);

            return result.ToArray();
        }

        [ContextMenu("TestAnimation")]
        void TestAnimation()
        {
            testItemCount++;
            CollectedItems(testItemCount);
        }

        void Initialise()
        {
            // FindChild looks only among the direct children of the first slot for the one named
            // after the task's MajorCollectionItem.
            var currentIconPack = icons[0].transform.FindChild(TasksManager.SelectedTask.MajorCollectionItem);

            if (currentIconPack == null)
            {
                // On a missing pack, items stays null and later CollectedItems calls cannot index
                // it.
                Debug.LogError("Current collection not found");
                return;
            }

            items = GetItems(currentIconPack);

            // Requires at least as many slots in icons as the pack has children; each item is
            // moved into the slot with the same index and centred there.
            for (int i = 0; i < items.Length; i++)
            {
                items[i].SetParent(icons[i].transform);
                items[i].transform.localPosition = Vector3.zero;
                var image = items[i].GetComponent<Image>();
                SetColorAlpha(image, 0.5f);
            }
        }

        void SetColorAlpha(Image image, float alpha)
        {
            // Color is a struct, so it is copied, changed and assigned back for the change to take
            // effect.
            var color = image.color;
            color.a = alpha;
            image.color = color;
        }

        /// <summary>
        /// count is the 1-based number of items collected so far; with count 2 the sprite of
        /// items[1] is shown, flown to icons[1] and that slot's item becomes opaque. Valid counts
        /// run from 1 to items.Length.
        /// </summary>
        void CollectedItems(int count)
        {
            crystalAnimate.sprite = items[count - 1].transform.GetComponent<Image>().sprite;

            var targetScale = crystalAnimate.transform.localScale;
            // Starts at a third of the current scale, which after the previous reset equals
            // baseScale, then grows back to it over one second.
            targetScale /= 3f;

            crystalAnimate.transform.localScale = targetScale;

            crystalAnimate.gameObject.SetActive(true);

            crystalAnimate.transform.DOScale(baseScale, duration: 1f)
                .OnComplete(() =>
                {
                    // Each step begins in the OnComplete of the one before: grow, then move to the
                    // slot over one second, then shrink to zero over half a second.
                    crystalAnimate.transform.DOMove(icons[count - 1].transform.position, duration: 1)
                    .OnComplete(() =>
                    {
                        crystalAnimate.transform.DOScale(0f, duration: 0.5f)
                        .OnComplete(() =>
                        {
                            crystalAnimate.gameObject.SetActive(false);
                            // Scale and position are reset so the next item starts from the same
                            // size and from the parent's centre.
                            crystalAnimate.transform.localScale = baseScale;
                            SetColorAlpha(items[count - 1].transform.GetComponent<Image>(), 1f);
                            crystalAnimate.rectTransform.localPosition = Vector2.zero;

                            Debug.Log("Collection item " + count);

                            // After the last item the panel waits one second, hides itself and
                            // then shows the final window; AddTo disposes the timer if this
                            // GameObject is destroyed first.
                            if (count == items.Length)
                            {
                                Observable.Timer(TimeSpan.FromSeconds(1f)).Subscribe(_tr => 
                                {
                                    gameObject.transform.gameObject.SetActive(false);
                                    TasksManager.ShowFinalMinigameWindow();
                                }).AddTo(this.gameObject);
                            }
                            else
                                TasksManager.ShowFinalMinigameWindow();
                        });
                    });
                });
        }
    }
}
