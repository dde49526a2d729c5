// Stands in for Actipro's ActiproSoftware.ComponentModel.IKeyedLogicalTreeNode: a node known by its
// key (the program reads a token's lexical state through it).
namespace ActiproSoftware.ComponentModel
{
    public interface IKeyedLogicalTreeNode
    {
        string Key { get; }
    }
}
