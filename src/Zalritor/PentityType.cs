namespace Zalritor {
	// The kind of a PlayerEntity.
	public enum PentityType {
		Car,
		Jet
	}
}
