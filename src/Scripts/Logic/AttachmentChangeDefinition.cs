using System;

public enum AttachmentChngeAction
{
    ENABLE,
    DISABLE
}

/// <summary>A Spine attachment shown or hidden in a slot when a level is gained.</summary>
[Serializable]
public class AttachmentChangeDefinition
{
    public AttachmentChngeAction Action;
    public string SlotName;
    public string AttachmentName;
}
