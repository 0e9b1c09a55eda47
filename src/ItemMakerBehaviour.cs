/// <summary>The vending machine: its input and output slots show the item maker's counts.</summary>
public unsafe class ItemMakerBehaviour : PropBehaviour {
    private StackInputSlot _input;
    private StackOutputSlot[] _outputs;
    private StackOutputSlotContinuous[] _continuousOutputs;
    /// <summary>The output count last shown; a slot cleared locally by a click stays empty until the count changes.</summary>
    private int _shownOutput;

    public override void Bind(PropHandle handle) {
        base.Bind(handle);
        _input = GetComponentInChildren<StackInputSlot>(true);
        _outputs = GetComponentsInChildren<StackOutputSlot>(true);
        _continuousOutputs = GetComponentsInChildren<StackOutputSlotContinuous>(true);
        // After the parts' resetVisualization, which builds the input's indicator list.
        _input.SetSlotMaxSize(handle.p->data.itemMaker.maxInput);
        _shownOutput = -1;
    }

    protected override void Update() {
        base.Update();
        if (!isBound) {
            return;
        }
        Prop.ItemMakerData maker = propHandle.p->data.itemMaker;
        _input.SetAmount(maker.inputCount);
        if (maker.outputCount == _shownOutput) {
            return;
        }
        _shownOutput = maker.outputCount;
        foreach (StackOutputSlot output in _outputs) {
            output.SetAmount(maker.outputCount);
        }
        foreach (StackOutputSlotContinuous output in _continuousOutputs) {
            output.SetAmount(maker.outputCount);
        }
    }
}
