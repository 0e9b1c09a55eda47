/*
 * A removable piece of a multi-part prop. Its collected flag is stored in the prop's multiPart
 * data at partIndex. Its requirements come from Constants.multiPartCollectableMap, looked up by
 * prototype and partIndex. Interact stamps the local time and queues a CollectPartData action.
 * updateVisualization then reacts to the false-to-true change of the collected flag by finishing a
 * local hold effect or playing a remote one. StartVisuals tweens `progress` from 0 to 1, and
 * UpdateVisuals maps it to particle emission and colour.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class SourceRemovablePart : MachinePart, IInteractable, IGetHighlighted, TooltipProvider {
	public int partIndex;
	public HologramObject highlightObject;

	public ParticleSystem takenSystem;

	public float removeTime = 0.25f;
	public int deconParticles = 1000;
	/// <summary>
	/// Starts at negative infinity so that, before any local interaction, a take is never treated
	/// as local.
	/// </summary>
	private float lastLocalInteractTime = Single.NegativeInfinity;

	private bool wasCollected;
	private Tween tween;

	private Tween remoteTween;

	private PropRefundInfoTooltip _tooltip;

	public void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage) {
		text = "Remove";
		errorMessage = ErrorMessage();
		actionEnabled = errorMessage == "";
	}

	/// <summary>
	/// An empty string means removable, and callers compare against "" to enable actions. Research
	/// is checked first, so it is reported even when the item is also missing. The item check needs
	/// a count of at least one and is skipped when neededItem is None.
	/// </summary>
	public string ErrorMessage() {
		PropPrototypeId protoId = owner.GetComponent<PropBehaviour>().PropPrototypeId;
		CollectablePartData partData = Constants.multiPartCollectableMap[protoId][partIndex];

		if (!PiperMain.p.game.world.data.researchData.getUnlocked(partData.requiredResearchId)) {
			return $"Requires research {partData.requiredResearchId}";
		}

		if (partData.neededItem != InventoryItemPrototypeId.None && PiperMain.p.game.world.data.inventory.getCount(partData.neededItem) == 0) {
			return $"Need 1x {partData.neededItem}";
		}

		return "";
	}

	public void Interact(InteractionMode interactionMode) {
		// PartTakenEffect.IsLocalTake uses this timestamp to tell this client's own take from one
		// made elsewhere.
		lastLocalInteractTime = Time.unscaledTime;
		PiperMain.p.game.inputActionManager.add(new CollectPartData {
			prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()),
			partIndex = this.partIndex
		});
	}

	public float interactionTime() {
		return removeTime;
	}

	public override unsafe void resetVisualization() {
		base.resetVisualization();
		Prop* prop = owner.GetComponent<PropBehaviour>().propHandle.p;
		// The part object stays hidden while collected.
		gameObject.SetActive(!prop->data.multiPart.getCollected(partIndex));

		wasCollected = prop->data.multiPart.getCollected(partIndex); // set prev to current in case of snap restore

	}

	public override unsafe void updateVisualization() {
		base.updateVisualization();
		bool isCollected = owner.GetComponent<PropBehaviour>().propHandle.p->data.multiPart.getCollected(partIndex);

		// Reacts only on the transition to collected. A running local hold tween is finished
		// through EndVisuals. Otherwise, for a non-local take, any earlier remote effect is
		// cancelled before a new one starts.
		if (isCollected && !wasCollected) {
			if (tween != null && tween.IsActive()) {
				EndVisuals();
			} else if (!PartTakenEffect.IsLocalTake(lastLocalInteractTime)) {
				PartTakenEffect.Cancel(ref remoteTween, takenSystem, deconParticles);
				remoteTween = PartTakenEffect.PlayRemote(takenSystem, removeTime, deconParticles, Ease.InQuad);
			}
		}

		// Updating wasCollected every frame keeps the transition check from firing twice.
		wasCollected = isCollected;
		gameObject.SetActive(!wasCollected);
	}

	public override void PrepareForPool() {
		base.PrepareForPool();
		// Stops a remote effect still running when the object goes back to the pool.
		PartTakenEffect.Cancel(ref remoteTween, takenSystem, deconParticles);
	}

	public bool IsInteractable(InteractionMode interactionMode) {
		return ErrorMessage() == "";
	}

	public void HighlightOn() {
		if (highlightObject != null) {
			highlightObject.HologramVisibility(true);
			highlightObject.SetState(ErrorMessage() == "");
		}
	}


	public void HighlightOff() {
		if (highlightObject != null) {
			highlightObject.HologramVisibility(false);
		}
	}

	public GameObject GetGameObject() {
		return gameObject;
	}

	public List<VisualElement> createTooltips(TooltipRequestTags requestedTags) {
		if ((requestedTags & TooltipRequestTags.Normal) == 0) {
			return new List<VisualElement>();
		}

		PropPrototypeId protoId = owner.GetComponent<PropBehaviour>().PropPrototypeId;
		CollectablePartData partData = Constants.multiPartCollectableMap[protoId][partIndex];
		_tooltip = PropRefundInfoTooltip.CreateForPart(partData.name.FirstCharacterToUpper(), partData);
		return new List<VisualElement> { _tooltip };
	}

	public void updateTooltips(TooltipRequestTags requestedTags) {
		if ((requestedTags & TooltipRequestTags.Normal) == 0) {
			return;
		}
		
		if (_tooltip != null) {
			// The refund tooltip is hidden while a hold is in progress.
			_tooltip.style.visibility = progress > 0 ? Visibility.Hidden : Visibility.Visible;
		}
	}

	public void StartVisuals() {
		takenSystem.Play();
		// Drives progress from 0 to 1 over removeTime (0.25 by default). Ease.InQuad makes it rise
		// slowly at first.
		tween = DOTween.To(x => progress = x, 0, 1, interactionTime()).SetEase(Ease.InQuad).Play();
		HighlightOff();
	}

	public void EndVisuals() {
		// Fires sub-emitter 0 as a finish burst before resetting.
		takenSystem.TriggerSubEmitter(0);

		ResetVisuals();
	}

	public void ResetVisuals() {
		takenSystem.Stop();
		tween.Kill();
		progress = 0;
		// Zeroing progress and calling UpdateVisuals drops emission to zero.
		UpdateVisuals();
	}

	public void UpdateVisuals() {
		var emission = takenSystem.emission;
		// The rate scales with progress; for example, 0.5 × 1000 gives 500.
		emission.rateOverTime = progress * deconParticles;

		var main = takenSystem.main;
		// The hue argument runs from 0 at the start to 120 at full progress, at half alpha.
		Color c = Utils.HSVToRGB(progress * 120, 1, 1);
		c.a = 0.5f;
		main.startColor = c;
	}

	public bool IsHighlightable(InteractionMode interactionMode) {
		return interactionMode is FingerInteraction;
	}

	private float progress;

	public bool IsBeingInteractedWith() {
		return progress > 0;
	}

	public CrosshairStyle GetCrosshairStyle() {
		return CrosshairStyle.DeconstructHold;
	}
}
