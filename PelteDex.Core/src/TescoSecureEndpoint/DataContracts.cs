// Data contracts of the Tesco SOAP service that the generated message contracts name and no
// generated file held, written in the form of svcutil output from their use.
#pragma warning disable 1591

namespace PelteDex.Core.TescoSecureEndpoint {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Session", Namespace="http://www.techfortesco.com/")]
    [System.SerializableAttribute()]
    public class Session {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public string SessionKey { get; set; }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseStatus", Namespace="http://www.techfortesco.com/")]
    [System.SerializableAttribute()]
    public class ResponseStatus {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int StatusCode { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public string StatusInfo { get; set; }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Product", Namespace="http://www.techfortesco.com/")]
    [System.SerializableAttribute()]
    public partial class Product {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public string ProductId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public string BaseProductId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public string EANBarcode { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public string ProductType { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public double Price { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public double UnitPrice { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public string UnitType { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
        public string PriceDescription { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
        public double Quantity { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=10)]
        public double NewQuantity { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=11)]
        public string NoteForPersonalShopper { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=12)]
        public string SubstitutionNote { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=13)]
        public string ImagePath { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=14)]
        public string OfferPromotion { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=15)]
        public string OfferValidity { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=16)]
        public string OfferLabelImagePath { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=17)]
        public float Rating { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=18)]
        public string ExtendedDescription { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=19)]
        public string CookingAndUsage { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=20)]
        public string StorageInfo { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=21)]
        public string MaximumPurchaseQuantity { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=22)]
        public string CheaperAlternativeProductId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=23)]
        public string HealthierAlternativeProductId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=24)]
        public int RDA_Calories_Count { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=25)]
        public int RDA_Calories_Percent { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=26)]
        public float RDA_Sugar_Grammes { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=27)]
        public int RDA_Sugar_Percent { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=28)]
        public float RDA_Fat_Grammes { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=29)]
        public int RDA_Fat_Percent { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=30)]
        public float RDA_Saturates_Grammes { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=31)]
        public int RDA_Saturates_Percent { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=32)]
        public float RDA_Salt_Grammes { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=33)]
        public int RDA_Salt_Percent { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=34)]
        public PelteDex.Core.TescoSecureEndpoint.Ingredient[] Ingredients { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=35)]
        public PelteDex.Core.TescoSecureEndpoint.Nutrition[] Nutrients { get; set; }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="BasketLine", Namespace="http://www.techfortesco.com/")]
    [System.SerializableAttribute()]
    public class BasketLine {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.Product Item { get; set; }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Basket", Namespace="http://www.techfortesco.com/")]
    [System.SerializableAttribute()]
    public class Basket {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public string BasketId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public System.Nullable<double> BasketGuidePrice { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int BasketTotalClubcardPoints { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public PelteDex.Core.TescoSecureEndpoint.BasketLine[] Items { get; set; }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Category", Namespace="http://www.techfortesco.com/")]
    [System.SerializableAttribute()]
    public class Category {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public string Id { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public string Name { get; set; }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DeliverySlot", Namespace="http://www.techfortesco.com/")]
    [System.SerializableAttribute()]
    public class DeliverySlot {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public string DeliverySlotId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public System.DateTime SlotDateTimeStart { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public System.DateTime SlotDateTimeEnd { get; set; }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProductRating", Namespace="http://www.techfortesco.com/")]
    [System.SerializableAttribute()]
    public class ProductRating {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public string ProductId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public float Rating { get; set; }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PendingOrder", Namespace="http://www.techfortesco.com/")]
    [System.SerializableAttribute()]
    public class PendingOrder {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public string OrderNumber { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public System.DateTime DeliverySlotStart { get; set; }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Ingredient", Namespace="http://www.techfortesco.com/")]
    [System.SerializableAttribute()]
    public class Ingredient {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public string Name { get; set; }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Nutrition", Namespace="http://www.techfortesco.com/")]
    [System.SerializableAttribute()]
    public class Nutrition {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public string Value { get; set; }
    }
}

#pragma warning restore 1591
