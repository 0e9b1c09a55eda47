/// <summary>Shows a stack of items: one active child per item.</summary>
public class StackingIndicator : BaseStepIndicator {
}
