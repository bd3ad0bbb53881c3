// The pools of lesson 2's drag-and-drop quiz: a DraggableObject belongs to the
// DroppableObject whose pool equals its correctAnswer.
public enum l2DragNDropChoices
{
    PoolA,
    PoolB
}
