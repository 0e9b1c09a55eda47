using DG.Tweening;
using UnityEngine;

/// <summary>
/// A socket that can be added to a prop output at outputIndex. Whether it is already added is read
/// from the prop's getUpgraded, and adding it needs one Socket item in the inventory. Interact
/// queues a SetPropUpgradeSlotData action with upgraded set to true. The Start, End, Reset and
/// UpdateVisuals methods run a one-second particle progress effect and do nothing when addSystem is
/// unassigned.
/// </summary>
public class SourceSocketPart : MachinePart, IInteractable, IGetHighlighted {
	public int outputIndex;
	public HologramObject highlight;

	private Tween tween;

	private float progress;
	public ParticleSystem addSystem;

	public void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage) {
		text = "Add Socket";
		errorMessage = ErrorMessage();
		actionEnabled = errorMessage == "";
	}

	public string ErrorMessage() {
		if (PiperMain.p.game.world.data.inventory.getCount(InventoryItemPrototypeId.Socket) == 0)
		{
			return $"Need 1x {InventoryItemPrototypeId.Socket}";
		}

		return "";
	}
	
	public unsafe HandGesture GetHandGesture() {
		// Once the output is upgraded, the hand is lowered because there is nothing left to do.
		return owner.GetComponent<PropBehaviour>().propHandle.p->getUpgraded(outputIndex) ? HandGesture.Lowered : HandGesture.Upgrade;
	}

	public bool TryGetHandItem(out InventoryItemPrototypeId item, out bool available) {
		item = InventoryItemPrototypeId.Socket;
		available = HandGestures.HasItem(item, 1);
		return true;
	}

	public void Interact(InteractionMode interactionMode) {
		PiperMain.p.game.inputActionManager.add(new SetPropUpgradeSlotData {
			prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()),
			index = outputIndex,
			upgraded = true
		});
	}

	public float interactionTime() {
		return 1;
	}

	public unsafe bool IsInteractable(InteractionMode interactionMode) {
		// Interactable only while the socket is absent and at least one Socket is held.
		return !owner.GetComponent<PropBehaviour>().propHandle.p->getUpgraded(outputIndex) && ErrorMessage() == "";
	}

	public unsafe void HighlightOn() {
		// An already-upgraded output is never highlighted.
		if (!owner.GetComponent<PropBehaviour>().propHandle.p->getUpgraded(outputIndex)) {
			highlight.HologramVisibility(true);
			highlight.SetState(ErrorMessage() == "");
		}
	}

	public void HighlightOff() {
		highlight.HologramVisibility(false);
	}

	public GameObject GetGameObject() {
		return gameObject;
	}

	public void StartVisuals() {
		if (addSystem == null) {
			return;
		}
		addSystem.Play();
		tween = DOTween.To(x => {
			progress = x;
		}, 0, 1, interactionTime()).SetEase(Ease.OutQuad).Play();
	}

	public void EndVisuals() {
		if (addSystem == null) {
			return;
		}
		addSystem.TriggerSubEmitter(0);

		ResetVisuals();
	}

	public void ResetVisuals() {
		if (addSystem == null) {
			return;
		}
		addSystem.Stop();
		tween.Kill();
		progress = 0;
		UpdateVisuals();
	}

	public unsafe void UpdateVisuals() {
		if (addSystem == null) {
			return;
		}
		var emission = addSystem.emission;
		// The rate scales with progress up to 1000 at full progress.
		emission.rateOverTime = progress * 1000;

		var main = addSystem.main;
		Color c = Utils.HSVToRGB(progress * 120, 1, 1);
		c.a = 0.5f;
		main.startColor = c;

		// The UpgradeTTP child, if present, stays visible only while the output is not yet
		// upgraded.
		GetComponentInChildren<UpgradeTTP>()?.gameObject.SetActive(!owner.GetComponent<PropBehaviour>().propHandle.p->getUpgraded(outputIndex));
	}

	public CrosshairStyle GetCrosshairStyle() {
		return CrosshairStyle.AddPart;
	}
}
