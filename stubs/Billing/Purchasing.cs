// Stands in for Unity IAP's UnityEngine.Purchasing types as the app uses them: a product (its definition, whose
// store-specific id is the product id) and the answer to a processed purchase.
namespace UnityEngine.Purchasing {
    public class Product {
        public Product(ProductDefinition definition, ProductMetadata metadata) {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }

        public ProductMetadata metadata { get; }

        public override string ToString() {
            return definition?.storeSpecificId;
        }
    }

    public class ProductDefinition {
        public ProductDefinition(string id, ProductType type) {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }

        public string id { get; }

        public string storeSpecificId { get; }

        public ProductType type { get; }
    }

    /// <summary>
    /// The store's description of a product; the app makes products without one.
    /// </summary>
    public class ProductMetadata {
    }

    public enum ProductType {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult {
        Complete,
        Pending
    }
}
