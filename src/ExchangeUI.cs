/*
 * Modal for trading items between two heroes. Ctor fills the left and right pool views, equipment
 * windows, names and faces from two ItemsPoolComponents, and OnDestroy hides all of them again.
 * The back button and close button both go through GamePanel.ShowExchange with nulls.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ExchangeUI : ControlModal
{
    [SerializeField]
    Text label;
    [SerializeField]
    Text leftName;
    [SerializeField]
    Text rightName;
    [SerializeField]
    Image leftFace;
    [SerializeField]
    Image rightFace;

    [SerializeField]
    ItemsPoolUI leftPool;
    [SerializeField]
    ItemsPoolUI rightPool;

    [SerializeField]
    EquipmentWindow leftWindow, rightWindow;

    Transform backgroundDarkParent;

    protected override Transform BackgroundDarkParent
    {
        get
        {
            // Looks up GamePanel's transform once and keeps it for later reads.
            backgroundDarkParent = backgroundDarkParent ?? FindObjectOfType<GamePanel>().transform;
            return backgroundDarkParent;
        }
    }

    public ItemsPool LeftPool { get { return leftPool.Pool.Pool; } }
    public ItemsPool RightPool { get { return rightPool.Pool.Pool; } }

    public void Ctor(ItemsPoolComponent leftHero, ItemsPoolComponent rightHero)
    {
        // The left pool view is sized to its current item count and the right one to its capacity.
        leftPool.Show(leftHero, leftHero.Pool.ItemsCount);
        rightPool.Show(rightHero, rightHero.Capacity);

        // Each equipment window gets the Hero component of its pool's object. Without a Hero, Show
        // hides that window's outerwear place and stops.
        leftWindow.Show(leftHero.GetComponent<Hero>());
        rightWindow.Show(rightHero.GetComponent<Hero>());

        leftName.text = LC.T("name_in_inventory", Environment.NewLine, leftHero.Caption);
        rightName.text = LC.T("name_in_inventory", Environment.NewLine, rightHero.Caption);
        leftFace.sprite = leftHero.Icon;
        rightFace.sprite = rightHero.Icon;
        label.text = LC.T("exchange_label");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.exchangedWindowCloseSound);
        leftPool.Hide();
        rightPool.Hide();
        leftWindow.Hide();
        rightWindow.Hide();
    }

    protected override void DoClose()
    {
        SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
        base.DoClose();
    }

    protected override Action OnBackButton(Transform parent)
    {
        return OnCloseButton;
    }

    public override bool OnBackButton()
    {
        OnCloseButton();
        return true;
    }

    public void OnCloseButton()
    {
        GamePanel.SceneInstance.ShowExchange(null, null);
    }
}
