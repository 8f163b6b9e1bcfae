// Namespaces that the scripts import and take nothing from.
namespace Engine.Payouts { }
namespace Engine.Animation { }
namespace Engine.Machines.SlotMachine { }
namespace DataResources { }
namespace Assets.Scripts.Common.Mobile { }
