/*
 * Exercises TescoSearch end to end: logging in, searching foods, changing the basket, booking a
 * delivery slot and refusing a wrong password. Each test builds its own TescoSearch from a
 * username and password, and every test that passes Login checks that Login returns true before it
 * calls anything else. The basket test relies on UpdateBasket setting a line's quantity to
 * NewQuantity rather than adding to it, so the quantity read back always equals the value just
 * set.
 */
using System;
using System.Linq;
using PelteDex.Core.TescoSecureEndpoint;
using PelteDex.Services;
using PelteDex.Services.Tesco;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    [Collection("Services")]
    public class ServicesTescoTests
    {
        [Fact]
        public void TescoLogsInFindsProductsAndChangesTheBasket()
        {
            var tesco = new TescoSearch { Username = "shopper@example.com", Password = "groceries" };

            Assert.True(tesco.Login());
            TescoSearchResponse found = tesco.SearchFoods("milk", 1, 100);
            // Single throws if no product name, or more than one, starts with this text, so the
            // search must return exactly one such milk among its products.
            Product milk = found.Products.Single(p => p.Name.StartsWith("Tesco Whole Milk"));
            milk.NewQuantity = 2;
            Basket basket = tesco.UpdateBasket(new ITescoProduct[] { milk });

            // The search reports three products in all, while only the whole milk is put in the
            // basket, and the basket then holds a single item.
            Assert.Equal(3, found.NumProducts);
            Assert.Equal(milk.ProductId, basket.Items.Single().Item.ProductId);
            Assert.Equal(2, basket.Items.Single().Item.Quantity);

            // as WinShopTesco.AddItem adds the same product again, then dg_RowEditEnding sends a typed 5
            Product line = (Product)new ObservableTescoProduct(tesco.GetBasket().Items.Single().Item).ToProduct();
            // The basket line holds quantity 2 from the first update, so NewQuantity becomes 2 + 1
            // = 3, the value asserted next.
            line.NewQuantity = line.Quantity + 1;
            tesco.UpdateBasket(new ITescoProduct[] { line });
            Assert.Equal(3, tesco.GetBasket().Items.Single().Item.Quantity);
            line.NewQuantity = 5;
            tesco.UpdateBasket(new ITescoProduct[] { line });
            Assert.Equal(5, tesco.GetBasket().Items.Single().Item.Quantity);
        }

        [Fact]
        public void TescoBooksOnlyADeliverySlotItOffers()
        {
            var tesco = new TescoSearch { Username = "shopper@example.com", Password = "groceries" };
            Assert.True(tesco.Login());

            DeliverySlot slot = tesco.ListDeliverySlots(false).First();
            tesco.ChooseDeliverySlot(slot);

            // An ID the service never listed is refused even though its start time matches an
            // offered slot, so booking goes by DeliverySlotId.
            Exception refused = Assert.Throws<Exception>(() => tesco.ChooseDeliverySlot(new DeliverySlot { DeliverySlotId = "none", SlotDateTimeStart = slot.SlotDateTimeStart }));
            Assert.StartsWith("Unknown delivery slot", refused.Message);
        }

        [Fact]
        public void TescoLoginWithAWrongPasswordFails()
        {
            var tesco = new TescoSearch { Username = "shopper@example.com", Password = "wrong" };

            // A wrong password makes Login throw rather than return false.
            Exception refused = Assert.Throws<Exception>(() => tesco.Login());
            Assert.StartsWith("Login failed", refused.Message);
        }
    }
}
